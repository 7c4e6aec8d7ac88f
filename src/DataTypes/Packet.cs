/*
 * Defines the packet types that the buses pass around, plus the lookup tables for PlusType bytes.
 * AuxPacket is the decoded AUX message: AuxBus builds it from a RawAuxPacket that comes out of its
 * parser, and ToBinary turns it back into framed bytes for the port. RawDataPacket carries one
 * chunk of port bytes and its direction, and DataBus rewraps each chunk as a DataPacket that also
 * holds decoded text. PlusTypes and PlusRequests map bytes and names to PlusType entries, and
 * RawPlusPacket and PlusPacket use those entries to hold a type and, for REQUEST packets, a
 * request.
 */
using System.Collections.Generic;
using System;
using System.Text;

namespace BeldaRix.DataTypes
{
    public class AuxPacket : IPacket
    {
        /// <summary>
        /// Set once, at construction. AuxBus compares it with DateTime.Now to forget packets older
        /// than 200 ms.
        /// </summary>
        public DateTime timeStamp { get; private set; }
        public bool isTx { get; private set; }
        public AuxDevice source { get; private set; }
        public AuxDevice destination { get; private set; }
        public AuxCommand command { get; private set; }
        public AuxData data { get; private set; }
        public bool isCmd { get; private set; } //is this packet a command or response?

        /// <summary>
        /// Runs the five-argument constructor first, which sets the timestamp and an empty payload,
        /// then replaces that payload with data.
        /// </summary>
        public AuxPacket(AuxDevice source, AuxDevice destination, AuxCommand command, AuxData data, bool isCmd, bool isTx)
            : this(source, destination, command, isCmd, isTx)
        {
            this.data = data;
        }
        public AuxPacket(AuxDevice source, AuxDevice destination, AuxCommand command, bool isCmd, bool isTx)
        {
            this.source = source;
            this.destination = destination;
            this.command = command;
            // An empty payload instead of null lets ToBinary and Checksum run on packets built
            // without data.
            data = new AuxData(new byte[0]);
            timeStamp = DateTime.Now;
            this.isCmd = isCmd;
            this.isTx = isTx;
        }

        /// <summary>
        /// isCmd is the only property that can change after construction.
        /// </summary>
        public void SetIsCommand(bool isCmd)
        {
            this.isCmd = isCmd;
        }

        /// <summary>
        /// The frame is 0x3b, a length byte, source, destination, command, the data, then a
        /// checksum. Worked example: data 05, source 0x20, destination 0x10 and command 0x01 give
        /// the frame 3b 04 20 10 01 05 c6.
        /// </summary>
        public byte[] ToBinary()
        {
            byte[] binary = new byte[data.bytes.Length + 6];
            binary[0] = 0x3b;
            // The length counts source, destination and command plus the data. Because of the
            // cast, data longer than 252 bytes wraps this byte.
            binary[1] = (byte)(data.bytes.Length + 3);
            binary[2] = source.value;
            binary[3] = destination.value;
            binary[4] = command.value;
            Array.Copy(data.bytes, 0, binary, 5, data.bytes.Length);
            // The checksum slot is still zero here, and Checksum's loop stops before the last
            // index anyway.
            binary[data.bytes.Length + 5] = Checksum(binary);
            return binary;
        }

        private byte Checksum(byte[] bytes)
        {
            byte sum = 0;
            // The loop skips the lead byte and the checksum slot. Subtracting with byte
            // wrap-around gives the negated sum, so those bytes plus the checksum add to 0 mod
            // 256: 0x3A gives 0xC6.
            for (int i = 1; i < bytes.Length - 1; i++)
            {
                sum -= bytes[i];
            }
            return sum;
        }

        public override string ToString()
        {
            return "Src: " + source.name + "    Dst: " + destination.name + "    Cmd: " + command.name;
        }

        public override bool Equals(Object obj)
        {
            if (obj != null)
            {
                AuxPacket p = obj as AuxPacket;
                // Only the three byte values count. Data, timestamps, isCmd and isTx are ignored,
                // so two packets with different payloads between the same devices with the same
                // command are equal.
                return p != null && p.source.value == source.value && p.destination.value == destination.value && p.command.value == command.value;
            }
            else
                return false;
        }

        /// <summary>
        /// The hash is taken from the same values as Equals, so equal packets hash alike.
        /// </summary>
        public override int GetHashCode()
        {
            // Each byte gets its own 8-bit field, so different triples never share a hash. For
            // example, source 0x20, destination 0x10 and command 0x01 give 0x201001.
            return (source.value << 16) | (destination.value << 8) | command.value;
        }
    }

    /// <summary>
    /// Holds the plain address and command bytes before they are resolved. AuxBus resolves them
    /// through AuxDevices and each device's command table.
    /// </summary>
    public class RawAuxPacket
    {
        public bool isExtendedPacket { get; private set; }    //if isExtedPacket == true, packet is a 3 byte only packet
        public byte source { get; private set; }
        public byte destination { get; private set; }
        public byte command { get; private set; }
        public byte[] data { get; private set; }

        public RawAuxPacket(byte source, byte destination, byte command, byte[] data, bool isExtendedPacket)
        {
            this.source = source;
            this.destination = destination;
            this.command = command;
            this.data = data;
            this.isExtendedPacket = isExtendedPacket;
        }
    }

    /// <summary>
    /// Keeps bytes and text side by side, and derives whichever one the constructor was not given.
    /// </summary>
    public class DataPacket : IPacket
    {
        public DateTime timeStamp { get; private set; }
        public bool isTx { get; private set; }
        public byte[] bytes { get; private set; }
        public String str { get; private set; }

        public DataPacket(byte[] bytes, bool isTx)
        {
            this.bytes = bytes;
            this.isTx = isTx;
            timeStamp = DateTime.Now;
            // Decodes with the system default code page, so bytes above 0x7F become that code
            // page's characters.
            str = Encoding.Default.GetString(bytes);
        }

        public DataPacket(String str, bool isTx)
        {
            this.str = str;
            this.isTx = isTx;
            timeStamp = DateTime.Now;
            // ASCII encoding writes '?' for every character above U+007F, so bytes and str can
            // differ for such text.
            bytes = Encoding.ASCII.GetBytes(str);
        }
    }

    public class RawDataPacket : IPacket
    {
        public DateTime timeStamp { get; private set; }
        public bool isTx { get; private set; }
        public byte[] bytes { get; private set; }

        public RawDataPacket(byte[] bytes, bool isTx)
        {
            timeStamp = DateTime.Now;
            this.bytes = bytes;
            this.isTx = isTx;
        }

        /// <summary>
        /// Keeps a capture time supplied by the caller instead of the moment of construction.
        /// </summary>
        public RawDataPacket(byte[] bytes, bool isTx, DateTime time)
        {
            timeStamp = time;
            this.bytes = bytes;
            this.isTx = isTx;
        }
    }

    /// <summary>
    /// The static Has and Get overloads search this single private instance's enumeration one entry
    /// at a time and return the first match.
    /// </summary>
    public class PlusRequests : IEnumerable<PlusType>
    {
        /// <summary>
        /// Created before the fields below are assigned. This is harmless because the iterator
        /// reads them only when it is enumerated.
        /// </summary>
        private static PlusRequests requests = new PlusRequests();

        public static readonly PlusType STATUS = new PlusType(0x00, "STATUS", "Status of the previous operation");
        public static readonly PlusType DATA = new PlusType(0x01, "DATA", "");
        public static readonly PlusType VERSION = new PlusType(0x02, "VERSION", "Version information");
        public static readonly PlusType BLOCKINFO = new PlusType(0x03, "BLOCKINFO", "Write / read block size");
        public static readonly PlusType MIN_VERSION = new PlusType(0x04, "MIN_VERSION", "Minimum supported boot-loader version");
        public static readonly PlusType SET_PKG_STATUS = new PlusType(0x05, "SET_PKG_STATUS", "");
        public static readonly PlusType SET_MODE = new PlusType(0x06, "SET_MODE", "");
        public static readonly PlusType EXECUTE = new PlusType(0x07, "EXECUTE", "");
        public static readonly PlusType PASSTHROUGH = new PlusType(0x08, "PASSTHROUGH", "");
        public static readonly PlusType BOOTINFO = new PlusType(0x09, "BOOTINFO", "Requests the boot information");
        public static readonly PlusType SERIALIZATION = new PlusType(0x0A, "SERIALIZATION", "Enables / disables serialization of data packets");
        
        private PlusRequests() { }

        public static PlusRequests Get() { return requests; }

        public static bool Has(byte value)
        {
            foreach (PlusType c in requests)
            {
                if (c.value == value) return true;
            }
            return false;
        }

        public static bool Has(string name)
        {
            foreach (PlusType c in requests)
            {
                if (c.name == name) return true;
            }
            return false;
        }

        public static PlusType Get(byte value)
        {
            foreach (PlusType c in requests)
            {
                if (c.value == value) return c;
            }
            // An unlisted byte gives a new entry named with two hex digits, so 0x0B gives
            // "UNKNOWN: 0B" rather than null.
            return new PlusType(value, "UNKNOWN: " + value.ToString("X2"), "");
        }

        public static PlusType Get(string name)
        {
            foreach (PlusType c in requests)
            {
                if (c.name == name) return c;
            }
            // An unknown name gets value 0x00, the same value as STATUS, so only the name tells
            // them apart.
            return new PlusType(0x00, "UNKNOWN: " + name, "");
        }

        /// <summary>
        /// This order is the search order for Has and Get. An entry missing from this list cannot
        /// be found.
        /// </summary>
        public IEnumerator<PlusType> GetEnumerator()
        {
            yield return STATUS;
            yield return DATA;
            yield return VERSION;
            yield return BLOCKINFO;
            yield return MIN_VERSION;
            yield return SET_PKG_STATUS;
            yield return SET_MODE;
            yield return EXECUTE;
            yield return PASSTHROUGH;
            yield return BOOTINFO;
            yield return SERIALIZATION;
        }

        private System.Collections.IEnumerator GetEnumeratorPrivate()
        {
            return this.GetEnumerator();
        }

        /// <summary>
        /// The non-generic interface reuses the generic iterator, so both kinds of foreach see the
        /// same sequence.
        /// </summary>
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorPrivate();
        }
    }

    public class PlusType
    {
        public string name { get; private set; }
        public string info { get; private set; }
        public byte value { get; private set; }

        public PlusType(byte value, string name, string info)
        {
            this.name = name;
            this.info = info;
            this.value = value;
        }

        /// <summary>
        /// This overload is chosen only when the argument is typed as AuxCommand. It matches on
        /// both value and name.
        /// </summary>
        public bool Equals(AuxCommand other)
        {
            return other.value == value && other.name == name;
        }

        override public bool Equals(Object obj)
        {
            if (obj == null)
                return false;
            else
            {
                PlusType other = obj as PlusType;
                // Any other type, even an AuxCommand passed as Object, compares unequal here,
                // unlike the typed overload above.
                return other != null && other.value == value && other.name == name;
            }
        }

        override public int GetHashCode()
        {
            // The hash uses value alone, which Equals always checks, so equal entries share a
            // hash. Two UNKNOWN entries built from the same byte hash alike but stay distinct only
            // if their names differ.
            return value.GetHashCode();
        }

        override public String ToString()
        {
            return name;
        }
    }

    /// <summary>
    /// Uses the same lookup pattern as PlusRequests, but for the type byte. Value 0x03 is not
    /// listed, so Get(0x03) returns "UNKNOWN: 03".
    /// </summary>
    public class PlusTypes : IEnumerable<PlusType>
    {
        private static PlusTypes types = new PlusTypes();

        public static readonly PlusType NULL = new PlusType(0x00, "NULL", "Only used for debugging");
        public static readonly PlusType DATA = new PlusType(0x01, "DATA", "A data packet");
        public static readonly PlusType REQUEST = new PlusType(0x02, "REQUEST", "This packet contains a request option as the first data byte");
        public static readonly PlusType READ = new PlusType(0x04, "READ", "Read back a section of memory");      
        public static readonly PlusType PROGRAM = new PlusType(0x05, "PROGRAM", "Program a block of memory");
        public static readonly PlusType ACKNOWLEDGE = new PlusType(0x06, "ACKNOWLEDGE", "Acknowledges a command");
        public static readonly PlusType HUP = new PlusType(0x07, "HUP", "");
        public static readonly PlusType ERROR = new PlusType(0x08, "ERROR", "There was a crc error");
        public static readonly PlusType RESET = new PlusType(0x09, "RESET", "Software reset the module");

        private PlusTypes() { }

        public static PlusTypes Get() { return types; }

        public static bool Has(byte value)
        {
            foreach (PlusType c in types)
            {
                if (c.value == value) return true;
            }
            return false;
        }

        public static bool Has(string name)
        {
            foreach (PlusType c in types)
            {
                if (c.name == name) return true;
            }
            return false;
        }

        public static PlusType Get(byte value)
        {
            foreach (PlusType c in types)
            {
                if (c.value == value) return c;
            }
            return new PlusType(value, "UNKNOWN: " + value.ToString("X2"), "");
        }

        public static PlusType Get(string name)
        {
            foreach (PlusType c in types)
            {
                if (c.name == name) return c;
            }
            return new PlusType(0x00, "UNKNOWN: " + name, "");
        }

        public IEnumerator<PlusType> GetEnumerator()
        {
            yield return NULL;
            yield return DATA;
            yield return REQUEST;
            yield return READ;
            yield return PROGRAM;
            yield return ACKNOWLEDGE;
            yield return HUP;
            yield return ERROR;
            yield return RESET;
        }

        private System.Collections.IEnumerator GetEnumeratorPrivate()
        {
            return this.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumeratorPrivate();
        }
    }

    /// <summary>
    /// Holds resolved type and request entries, with a timestamp taken at construction.
    /// </summary>
    public class PlusPacket : IPacket
    {
        public PlusType type { get; private set; }
        public PlusType request { get; private set; }
        public byte[] data { get; private set; }
        public DateTime timeStamp { get; private set; }
        public bool isTx
        {
            get { return false; }
        }

        public PlusPacket(PlusType type, PlusType request, byte[] data)
        {
            this.type = type;
            this.request = request;
            this.data = data;
            this.timeStamp = DateTime.Now;
        }

        public byte[] ToBinary()
        {
            throw new SystemException("Not implemented");
        }
    }

    public class RawPlusPacket
    {
        public byte type { get; private set; }
        /// <summary>
        /// Guarded both ways: reading or setting it throws a SystemException unless type equals
        /// PlusTypes.REQUEST.value, which is 0x02.
        /// </summary>
        public byte request
        {
            get
            {
                if (type == PlusTypes.REQUEST.value)
                    return _request;
                else
                    throw new SystemException("This can only be read when the type is REQUEST");
            }
            private set
            {
                if (type == PlusTypes.REQUEST.value)
                    _request = value;
                else
                    throw new SystemException("This can only be read when the type is REQUEST");
            }
        }
        /// <summary>
        /// The backing byte for request. It stays 0 when the two-argument constructor is used.
        /// </summary>
        byte _request;
        public byte[] data { get; private set; }

        /// <summary>
        /// Use this constructor for packets other than REQUEST. Request is left unset, and reading
        /// it throws.
        /// </summary>
        public RawPlusPacket(byte type, byte[] data)
        {
            this.type = type;
            this.data = data;
        }

        public RawPlusPacket(byte type, byte request, byte[] data)
        {
            this.type = type;
            // Type has to be assigned before request because the setter checks it. Any type other
            // than 0x02 makes this constructor throw.
            this.request = request;
            this.data = data;
        }
    }
}
