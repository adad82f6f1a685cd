// rzdcxLib replacement (stub): a small working stand-in for the outside DICOM toolkit, written from
// its callers in DICOMHandler. This file reads DICOM Part 10 files (explicit and implicit VR little
// endian) into elements, sequences and items.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

namespace rzdcxLib
{
    /// <summary>Value representations; the name after VR_CODE_ is the VR.</summary>
    public enum VR_CODE
    {
        VR_CODE_AE, VR_CODE_AS, VR_CODE_AT, VR_CODE_CS, VR_CODE_DA, VR_CODE_DS, VR_CODE_DT, VR_CODE_FD,
        VR_CODE_FL, VR_CODE_IS, VR_CODE_LO, VR_CODE_LT, VR_CODE_OB, VR_CODE_OD, VR_CODE_OF, VR_CODE_OL,
        VR_CODE_OW, VR_CODE_PN, VR_CODE_SH, VR_CODE_SL, VR_CODE_SQ, VR_CODE_SS, VR_CODE_ST, VR_CODE_TM,
        VR_CODE_UC, VR_CODE_UI, VR_CODE_UL, VR_CODE_UN, VR_CODE_UR, VR_CODE_US, VR_CODE_UT
    }

    /// <summary>The VR of a tag, used when a file is written with implicit VR.</summary>
    [AttributeUsage(AttributeTargets.Field)]
    internal class VRAttribute : Attribute
    {
        public VR_CODE VR;
        public VRAttribute(VR_CODE vr) { VR = vr; }
    }

    /// <summary>Tags (group &lt;&lt; 16 | element) named by the shipped definitions and rules, and the
    /// character set the reader needs.</summary>
    public enum DICOM_TAGS_ENUM
    {
        [VR(VR_CODE.VR_CODE_CS)] SpecificCharacterSet = 0x00080005,
        [VR(VR_CODE.VR_CODE_UI)] SOPClassUID = 0x00080016,
        [VR(VR_CODE.VR_CODE_PN)] PatientName = 0x00100010,
        [VR(VR_CODE.VR_CODE_LO)] PatientID = 0x00100020,
        [VR(VR_CODE.VR_CODE_DA)] PatientBirthDate = 0x00100030,
        [VR(VR_CODE.VR_CODE_CS)] PatientSex = 0x00100040
    }

    /// <summary>One data element: its tag, VR and value (text, or a DCXOBJIterator for a sequence).</summary>
    public class DCXELM
    {
        private List<DCXOBJ> _items;
        private byte[] _bytes;
        private string _text;

        public int Tag { get; private set; }
        public VR_CODE ValueRepresentation { get; private set; }

        internal DCXELM(int tag, VR_CODE vr, byte[] bytes, string text, List<DCXOBJ> items)
        {
            Tag = tag; ValueRepresentation = vr; _bytes = bytes; _text = text; _items = items;
        }

        public object Value
        {
            get
            {
                if (_items != null)
                    return new DCXOBJIterator(_items);
                if (_text != null)
                    return _text;
                return BinaryToText(ValueRepresentation, _bytes);
            }
        }

        private static string BinaryToText(VR_CODE vr, byte[] b)
        {
            List<string> vals = new List<string>();
            CultureInfo ci = CultureInfo.InvariantCulture;
            switch (vr)
            {
                case VR_CODE.VR_CODE_US: for (int i = 0; i + 1 < b.Length; i += 2) vals.Add(BitConverter.ToUInt16(b, i).ToString(ci)); break;
                case VR_CODE.VR_CODE_SS: for (int i = 0; i + 1 < b.Length; i += 2) vals.Add(BitConverter.ToInt16(b, i).ToString(ci)); break;
                case VR_CODE.VR_CODE_UL: for (int i = 0; i + 3 < b.Length; i += 4) vals.Add(BitConverter.ToUInt32(b, i).ToString(ci)); break;
                case VR_CODE.VR_CODE_SL: for (int i = 0; i + 3 < b.Length; i += 4) vals.Add(BitConverter.ToInt32(b, i).ToString(ci)); break;
                case VR_CODE.VR_CODE_FL: for (int i = 0; i + 3 < b.Length; i += 4) vals.Add(BitConverter.ToSingle(b, i).ToString("R", ci)); break;
                case VR_CODE.VR_CODE_FD: for (int i = 0; i + 7 < b.Length; i += 8) vals.Add(BitConverter.ToDouble(b, i).ToString("R", ci)); break;
                case VR_CODE.VR_CODE_AT:
                    for (int i = 0; i + 3 < b.Length; i += 4)
                        vals.Add("(" + BitConverter.ToUInt16(b, i).ToString("X4") + "," + BitConverter.ToUInt16(b, i + 2).ToString("X4") + ")");
                    break;
                default: foreach (byte x in b) vals.Add(x.ToString("X2")); break;
            }
            return string.Join("\\", vals);
        }
    }

    /// <summary>A data set (a file's, or a sequence item's).</summary>
    public class DCXOBJ
    {
        private const uint Undefined = 0xFFFFFFFF;
        private static Dictionary<int, VR_CODE> _dictionary;
        internal List<DCXELM> Elements = new List<DCXELM>();

        private byte[] _b;
        private int _pos;
        private Encoding _enc = Encoding.GetEncoding("ISO-8859-1");

        /// <summary>Reads a Part 10 file: preamble, "DICM", the meta group, then the data set.</summary>
        public void openFile(string fileName)
        {
            _b = File.ReadAllBytes(fileName);
            if (_b.Length < 132 || Encoding.ASCII.GetString(_b, 128, 4) != "DICM")
                throw new InvalidDataException("No DICM prefix in " + fileName);
            _pos = 132;
            string ts = "";
            // The meta group is always explicit VR little endian.
            while (_pos < _b.Length && U16(_pos) == 0x0002)
            {
                DCXELM meta = ReadElement(true);
                if (meta.Tag == 0x00020010)
                    ts = (string)meta.Value;
            }
            if (ts == "1.2.840.10008.1.2.2" || ts == "1.2.840.10008.1.2.1.99") // big endian, deflated
                throw new NotSupportedException("Transfer syntax " + ts + " is not supported");
            Elements = ReadDataSet(_b.Length, ts != "1.2.840.10008.1.2");
        }

        public DCXELMIterator iterator()
        {
            return new DCXELMIterator(Elements);
        }

        /// <summary>Reads elements of a command set or data set held in memory.</summary>
        internal static List<DCXELM> Parse(byte[] data, bool explicitVR)
        {
            DCXOBJ o = new DCXOBJ();
            o._b = data;
            return o.ReadDataSet(data.Length, explicitVR);
        }

        private ushort U16(int p) { return BitConverter.ToUInt16(_b, p); }
        private uint U32(int p) { return BitConverter.ToUInt32(_b, p); }

        private List<DCXELM> ReadDataSet(long end, bool explicitVR)
        {
            List<DCXELM> list = new List<DCXELM>();
            while (_pos < end && _pos < _b.Length)
            {
                if (U16(_pos) == 0xFFFE && U16(_pos + 2) == 0xE00D) // item delimitation
                {
                    _pos += 8;
                    break;
                }
                list.Add(ReadElement(explicitVR));
            }
            return list;
        }

        private DCXELM ReadElement(bool explicitVR)
        {
            int tag = (U16(_pos) << 16) | U16(_pos + 2);
            VR_CODE vr;
            uint len;
            if (explicitVR)
            {
                string vrName = Encoding.ASCII.GetString(_b, _pos + 4, 2);
                if (!Enum.TryParse("VR_CODE_" + vrName, out vr))
                    throw new InvalidDataException("Unknown VR '" + vrName + "'");
                if ("OB OD OF OL OW SQ UC UN UR UT".Contains(vrName))
                {
                    len = U32(_pos + 8);
                    _pos += 12;
                }
                else
                {
                    len = U16(_pos + 6);
                    _pos += 8;
                }
            }
            else
            {
                vr = VROf(tag);
                len = U32(_pos + 4);
                _pos += 8;
            }
            // An unknown element whose value starts with an item tag is a sequence.
            if (vr == VR_CODE.VR_CODE_SQ || (vr == VR_CODE.VR_CODE_UN && (len == Undefined || (len >= 8 && U32(_pos) == 0xE000FFFE))))
                return new DCXELM(tag, VR_CODE.VR_CODE_SQ, null, null, ReadItems(len, explicitVR && vr == VR_CODE.VR_CODE_SQ));
            byte[] val;
            if (len == Undefined) // encapsulated pixel data: its fragments joined
            {
                MemoryStream ms = new MemoryStream();
                while (U16(_pos + 2) != 0xE0DD)
                {
                    uint flen = U32(_pos + 4);
                    ms.Write(_b, _pos + 8, (int)flen);
                    _pos += 8 + (int)flen;
                }
                _pos += 8;
                val = ms.ToArray();
            }
            else
            {
                if (_pos + len > _b.Length)
                    throw new InvalidDataException("Element (" + tag.ToString("X8") + ") runs past the end");
                val = new byte[len];
                Array.Copy(_b, _pos, val, 0, len);
                _pos += (int)len;
            }
            string text = null;
            switch (vr)
            {
                case VR_CODE.VR_CODE_AT: case VR_CODE.VR_CODE_FD: case VR_CODE.VR_CODE_FL: case VR_CODE.VR_CODE_OB:
                case VR_CODE.VR_CODE_OD: case VR_CODE.VR_CODE_OF: case VR_CODE.VR_CODE_OL: case VR_CODE.VR_CODE_OW:
                case VR_CODE.VR_CODE_SL: case VR_CODE.VR_CODE_SS: case VR_CODE.VR_CODE_UL: case VR_CODE.VR_CODE_UN:
                case VR_CODE.VR_CODE_US:
                    break;
                default:
                    text = _enc.GetString(val).TrimEnd(' ', '\0');
                    if (tag == 0x00080005 && text.Contains("ISO_IR 192"))
                        _enc = Encoding.UTF8;
                    break;
            }
            return new DCXELM(tag, vr, val, text, null);
        }

        private List<DCXOBJ> ReadItems(uint len, bool explicitVR)
        {
            List<DCXOBJ> items = new List<DCXOBJ>();
            long end = len == Undefined ? long.MaxValue : _pos + (long)len;
            while (_pos < end)
            {
                ushort e = U16(_pos + 2);
                uint ilen = U32(_pos + 4);
                _pos += 8;
                if (e == 0xE0DD) // sequence delimitation
                    break;
                if (e != 0xE000)
                    throw new InvalidDataException("Item expected in a sequence");
                DCXOBJ item = new DCXOBJ();
                item._b = _b;
                item._pos = _pos;
                item._enc = _enc;
                item.Elements = item.ReadDataSet(ilen == Undefined ? long.MaxValue : _pos + (long)ilen, explicitVR);
                _pos = item._pos;
                item._b = null;
                items.Add(item);
            }
            return items;
        }

        private static VR_CODE VROf(int tag)
        {
            if (_dictionary == null)
            {
                Dictionary<int, VR_CODE> d = new Dictionary<int, VR_CODE>();
                foreach (System.Reflection.FieldInfo f in typeof(DICOM_TAGS_ENUM).GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Static))
                    d[(int)f.GetValue(null)] = ((VRAttribute)f.GetCustomAttributes(typeof(VRAttribute), false)[0]).VR;
                _dictionary = d;
            }
            VR_CODE vr;
            if (_dictionary.TryGetValue(tag, out vr))
                return vr;
            if ((tag & 0xFFFF) == 0) // group length
                return VR_CODE.VR_CODE_UL;
            if (tag == 0x00000002 || tag == 0x00001000) // command: affected SOP class / instance UID
                return VR_CODE.VR_CODE_UI;
            if ((tag >> 16) == 0)
                return VR_CODE.VR_CODE_US; // other command elements used here (field, IDs, status) are US
            // In an implicit VR file this stub knows only the tags in DICOM_TAGS_ENUM, so any
            // other tag is read as UN and its value comes back as hex bytes, unlike a toolkit with
            // the full data dictionary, which gives the real VR and text.
            return VR_CODE.VR_CODE_UN;
        }
    }

    /// <summary>Walks the elements of a DCXOBJ.</summary>
    public class DCXELMIterator
    {
        private List<DCXELM> _list;
        private int _i;
        internal DCXELMIterator(List<DCXELM> list) { _list = list; }
        public bool AtEnd() { return _i >= _list.Count; }
        public void Next() { _i++; }
        public DCXELM Get() { return _list[_i]; }
    }

    /// <summary>Walks the items of a sequence.</summary>
    public class DCXOBJIterator
    {
        private List<DCXOBJ> _list;
        private int _i;
        internal DCXOBJIterator(List<DCXOBJ> list) { _list = list; }
        public bool AtEnd() { return _i >= _list.Count; }
        public void Next() { _i++; }
        public DCXOBJ Get() { return _list[_i]; }
    }
}
