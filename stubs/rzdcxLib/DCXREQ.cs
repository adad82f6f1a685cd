// rzdcxLib replacement (stub): a small working stand-in for the outside DICOM toolkit, written from
// its callers in DICOMHandler. This file holds the application settings with the exchange log
// (DCXAPP) and a real C-ECHO over TCP (DCXREQ): association, C-ECHO request and status, release.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;

namespace rzdcxLib
{
    public enum LOG_LEVEL { LOG_LEVEL_TRACE }

    public interface DCXAPP
    {
        LOG_LEVEL LogLevel { get; set; }
        /// <summary>Seconds allowed to connect and for each answer of the peer.</summary>
        int ConnectionTimeout { get; set; }
        void StartLogging(string fileName);
        void FlushLog();
        void StopLogging();
    }

    /// <summary>The settings are the process's, as the toolkit's are: requests read them.</summary>
    public class DCXAPPClass : DCXAPP
    {
        private static StreamWriter _log;
        private static int _timeout = 30;

        public LOG_LEVEL LogLevel { get; set; }
        public int ConnectionTimeout { get { return _timeout; } set { _timeout = value; } }
        internal static int Timeout { get { return _timeout; } }

        public void StartLogging(string fileName)
        {
            StopLogging();
            _log = new StreamWriter(fileName, false);
            Log("Logging started, level " + LogLevel);
        }

        public void FlushLog()
        {
            if (_log != null)
                _log.Flush();
        }

        public void StopLogging()
        {
            if (_log != null)
                _log.Close();
            _log = null;
        }

        internal static void Log(string text)
        {
            if (_log != null)
                _log.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " " + text);
        }
    }

    public interface DCXREQ
    {
        void Echo(string LocalAE, string TargetAE, string Host, ushort Port);
    }

    public class DCXREQClass : DCXREQ
    {
        private const string VerificationSOPClass = "1.2.840.10008.1.1";
        private const string ImplicitLittleEndian = "1.2.840.10008.1.2";
        private const string ApplicationContext = "1.2.840.10008.3.1.1.1";
        private const string ImplementationClassUID = "2.25.193854012364577406935218742250913870841";

        /// <summary>Sends a C-ECHO; throws COMException with the reason when it fails.</summary>
        public void Echo(string LocalAE, string TargetAE, string Host, ushort Port)
        {
            int timeout = DCXAPPClass.Timeout * 1000;
            DCXAPPClass.Log("C-ECHO from " + LocalAE + " to " + TargetAE + " at " + Host + ":" + Port + ", timeout " + DCXAPPClass.Timeout + " s");
            try
            {
                using (TcpClient tcp = new TcpClient())
                {
                    IAsyncResult ar = tcp.BeginConnect(Host, Port, null, null);
                    if (!ar.AsyncWaitHandle.WaitOne(timeout))
                        throw new TimeoutException("Connection to " + Host + ":" + Port + " timed out");
                    tcp.EndConnect(ar);
                    tcp.ReceiveTimeout = timeout;
                    tcp.SendTimeout = timeout;
                    NetworkStream s = tcp.GetStream();
                    DCXAPPClass.Log("Connected");

                    Send(s, 0x01, AssociateRequest(LocalAE, TargetAE));
                    byte[] pdu;
                    int type = Receive(s, out pdu);
                    if (type == 0x03)
                        throw new IOException("Association rejected (result " + pdu[1] + ", source " + pdu[2] + ", reason " + pdu[3] + ")");
                    if (type != 0x02)
                        throw new IOException(type == 0x07 ? "Association aborted by the peer" : "Unexpected PDU type " + type);
                    int pcResult = PresentationContextResult(pdu);
                    if (pcResult != 0)
                        throw new IOException("Verification presentation context not accepted (reason " + pcResult + ")");
                    DCXAPPClass.Log("Association accepted");

                    Send(s, 0x04, EchoRequest());
                    DCXAPPClass.Log("C-ECHO-RQ sent");
                    ushort status = ReadResponseStatus(s);
                    DCXAPPClass.Log("C-ECHO-RSP received, status 0x" + status.ToString("X4"));

                    Send(s, 0x05, new byte[4]);
                    type = Receive(s, out pdu);
                    DCXAPPClass.Log(type == 0x06 ? "Association released" : "Release answered with PDU type " + type);
                    if (status != 0)
                        throw new IOException("C-ECHO status 0x" + status.ToString("X4"));
                }
            }
            catch (Exception ex)
            {
                DCXAPPClass.Log("Error: " + ex.Message);
                throw new COMException(ex.Message);
            }
        }

        private static byte[] AssociateRequest(string LocalAE, string TargetAE)
        {
            MemoryStream m = new MemoryStream();
            m.Write(new byte[] { 0, 1, 0, 0 }, 0, 4); // protocol version, reserved
            Ascii(m, TargetAE.PadRight(16).Substring(0, 16));
            Ascii(m, LocalAE.PadRight(16).Substring(0, 16));
            m.Write(new byte[32], 0, 32);
            Item(m, 0x10, Encoding.ASCII.GetBytes(ApplicationContext));
            MemoryStream pc = new MemoryStream();
            pc.Write(new byte[] { 1, 0, 0, 0 }, 0, 4); // context id 1
            Item(pc, 0x30, Encoding.ASCII.GetBytes(VerificationSOPClass));
            Item(pc, 0x40, Encoding.ASCII.GetBytes(ImplicitLittleEndian));
            Item(m, 0x20, pc.ToArray());
            MemoryStream ui = new MemoryStream();
            Item(ui, 0x51, new byte[] { 0, 0, 0x40, 0 }); // max PDU length 16384
            Item(ui, 0x52, Encoding.ASCII.GetBytes(ImplementationClassUID));
            Item(m, 0x50, ui.ToArray());
            return m.ToArray();
        }

        /// <summary>The result byte of the first presentation context item of an A-ASSOCIATE-AC.</summary>
        private static int PresentationContextResult(byte[] pdu)
        {
            int p = 68;
            while (p + 4 <= pdu.Length)
            {
                int len = (pdu[p + 2] << 8) | pdu[p + 3];
                if (pdu[p] == 0x21)
                    return pdu[p + 6];
                p += 4 + len;
            }
            return -1;
        }

        private static byte[] EchoRequest()
        {
            MemoryStream cmd = new MemoryStream();
            Element(cmd, 0x0002, PadEven(Encoding.ASCII.GetBytes(VerificationSOPClass)));
            Element(cmd, 0x0100, BitConverter.GetBytes((ushort)0x0030)); // C-ECHO-RQ
            Element(cmd, 0x0110, BitConverter.GetBytes((ushort)1)); // message id
            Element(cmd, 0x0800, BitConverter.GetBytes((ushort)0x0101)); // no data set
            MemoryStream full = new MemoryStream();
            Element(full, 0x0000, BitConverter.GetBytes((uint)cmd.Length));
            cmd.WriteTo(full);
            MemoryStream pdv = new MemoryStream();
            byte[] len = BitConverter.GetBytes((uint)full.Length + 2);
            Array.Reverse(len);
            pdv.Write(len, 0, 4);
            pdv.WriteByte(1); // context id
            pdv.WriteByte(3); // command, last fragment
            full.WriteTo(pdv);
            return pdv.ToArray();
        }

        /// <summary>Reads P-DATA-TF PDUs until the command is complete, then gives its status.</summary>
        private static ushort ReadResponseStatus(NetworkStream s)
        {
            MemoryStream cmd = new MemoryStream();
            while (true)
            {
                byte[] pdu;
                int type = Receive(s, out pdu);
                if (type != 0x04)
                    throw new IOException(type == 0x07 ? "Association aborted by the peer" : "Unexpected PDU type " + type);
                for (int p = 0; p + 6 <= pdu.Length; )
                {
                    int len = (pdu[p] << 24) | (pdu[p + 1] << 16) | (pdu[p + 2] << 8) | pdu[p + 3];
                    byte mch = pdu[p + 5];
                    cmd.Write(pdu, p + 6, len - 2);
                    p += 4 + len;
                    if ((mch & 3) == 3)
                    {
                        foreach (DCXELM el in DCXOBJ.Parse(cmd.ToArray(), false))
                            if (el.Tag == 0x00000900)
                                return ushort.Parse((string)el.Value);
                        throw new IOException("No status in the C-ECHO response");
                    }
                }
            }
        }

        private static void Element(MemoryStream m, ushort element, byte[] value)
        {
            m.Write(BitConverter.GetBytes((ushort)0), 0, 2);
            m.Write(BitConverter.GetBytes(element), 0, 2);
            m.Write(BitConverter.GetBytes((uint)value.Length), 0, 4);
            m.Write(value, 0, value.Length);
        }

        private static byte[] PadEven(byte[] b)
        {
            if (b.Length % 2 == 0)
                return b;
            byte[] r = new byte[b.Length + 1];
            b.CopyTo(r, 0);
            return r;
        }

        private static void Ascii(MemoryStream m, string text)
        {
            byte[] b = Encoding.ASCII.GetBytes(text);
            m.Write(b, 0, b.Length);
        }

        private static void Item(MemoryStream m, byte type, byte[] value)
        {
            m.WriteByte(type);
            m.WriteByte(0);
            m.WriteByte((byte)(value.Length >> 8));
            m.WriteByte((byte)value.Length);
            m.Write(value, 0, value.Length);
        }

        private static void Send(NetworkStream s, byte type, byte[] body)
        {
            byte[] head = { type, 0, (byte)(body.Length >> 24), (byte)(body.Length >> 16), (byte)(body.Length >> 8), (byte)body.Length };
            s.Write(head, 0, 6);
            s.Write(body, 0, body.Length);
            DCXAPPClass.Log("Sent PDU type " + type + ", " + body.Length + " bytes");
        }

        private static int Receive(NetworkStream s, out byte[] body)
        {
            byte[] head = ReadFully(s, 6);
            int len = (head[2] << 24) | (head[3] << 16) | (head[4] << 8) | head[5];
            body = ReadFully(s, len);
            DCXAPPClass.Log("Received PDU type " + head[0] + ", " + len + " bytes");
            return head[0];
        }

        private static byte[] ReadFully(NetworkStream s, int count)
        {
            byte[] b = new byte[count];
            for (int got = 0; got < count; )
            {
                int n = s.Read(b, got, count - got);
                if (n == 0)
                    throw new IOException("Connection closed by the peer");
                got += n;
            }
            return b;
        }
    }
}
