/*
 * Assembles aux packets from a byte stream one byte at a time. Each byte is added to a buffer that
 * is checked for a valid start byte, length and checksum. A complete standard packet is split into
 * source, destination, command and data and queued. Callers feed bytes with Add, test ItemParsed
 * and take packets in arrival order with Get. Any failed check throws away the buffered bytes and
 * waits for a new start byte.
 */
using BeldaRix.DataTypes;
using System;
using System.Collections.Generic;

namespace BeldaRix.Communication {

    public class AuxParser : IParser<RawAuxPacket> {

        private const byte _START_OF_PACKET = 0x3B;
        private const byte _START_OF_PACKET_EXTENDED = 0x3C;
        /// <summary>
        /// Caps a standard packet's length byte at 11, so a whole standard packet is at most 14
        /// bytes.
        /// </summary>
        private const int _MAX_PACKET_SIZE = 16;
        private Queue<RawAuxPacket> _foundPackets = new Queue<RawAuxPacket>();
        private List<byte> _rawData = new List<byte>();
        private bool _isExtened = false;

        public void Add(byte[] bytes) {
            foreach (byte b in bytes) AddByte(b);
        }

        public bool ItemParsed() {
            return _foundPackets.Count > 0;
        }

        public RawAuxPacket Get() {
            if (ItemParsed()) {
                return _foundPackets.Dequeue();
            }
            // Get throws when the queue is empty, so callers check ItemParsed first.
            throw new SystemException("Attempted to retrieve aux packet when none available");
        }

        public void Reset() {
            _foundPackets.Clear();
            _rawData.Clear();
        }

        /// <summary>
        /// The checks run in this order on every byte. A bad length byte clears the whole buffer,
        /// including the start byte before it, so parsing resumes only at the next byte that is
        /// itself a start byte.
        /// </summary>
        private void AddByte(byte newByte) {
            _rawData.Add(newByte);

            // Reset if something is wrong
            if (!_SopValid()) _rawData.Clear();
            else if (!_LengthValid()) _rawData.Clear();
            else if (_AllBytesReceived()) {
                // Parse if we're done and we find a check sum match
                if (_CheckSumMatches()) _ParseRawToPacket();
                else _rawData.Clear();
            }
        }

        private bool _SopValid() {
            if (_rawData[0] == _START_OF_PACKET) {
                _isExtened = false;
                return true;
            }
            else if (_rawData[0] == _START_OF_PACKET_EXTENDED) {
                _isExtened = true;
                return true;
            }
            return false;
        }

        private bool _LengthValid() {
            if (_isExtened) {
                if (_rawData.Count > 4) {
                    return _GetExtPacketLength() <= 1024;
                }
            }
            else {
                // In a standard packet, byte 1 counts source, destination, command and data, so it
                // must be at least 3 (no data) and at most 11.
                if (_rawData.Count > 1) {
                    if (_rawData[1] < 3 || _rawData[1] > (_MAX_PACKET_SIZE - 5)) return false;
                }
            }

            return true;
        }

        private bool _AllBytesReceived() {
            if (_isExtened) return (_rawData.Count > 5) && (_rawData.Count == _GetExtPacketLength() + 4);
            // A standard packet is complete at length byte + 3 bytes, adding start, length and
            // checksum to the counted bytes; a length of 3 gives a 6-byte packet with no data.
            return (_rawData.Count > 1) && (_rawData.Count == (_rawData[1] + 3));
        }

        private bool _CheckSumMatches() {
            byte checksum = 0x0;
            // The checksum is the negated byte sum of everything between the start byte and the
            // checksum, wrapping at 256. For example, bytes 03 20 10 FE sum to 0x131, low byte
            // 0x31, so the last byte must be 0xCF.
            for (int i = 1; i < _rawData.Count - 1; i++) {
                checksum -= _rawData[i];
            }
            return checksum == _rawData[_rawData.Count - 1];
        }

        private int _GetExtPacketLength() {
            return (_rawData[1] << 24) | (_rawData[2] << 16) | (_rawData[3] << 8) | _rawData[4];
        }

        private int _GetDataLength() {
            return (_rawData[1] - 3);
        }

        private void _ParseRawToPacket() {
            byte src, dst, cmd;
            byte[] data;
            // Extended packets are copied but never queued, so they are dropped once the buffer is
            // cleared below. Their data is what lies between the 5 header bytes and the checksum.
            if (_isExtened) {
                src = dst = cmd = 0;
                data = new byte[_rawData.Count - 6];
                Array.Copy(_rawData.ToArray(), 5, data, 0, data.Length);
            }
            else {
                if (_rawData.Count > 4) {
                    src = _rawData[2];
                    dst = _rawData[3];
                    cmd = _rawData[4];

                    data = new byte[_GetDataLength()];
                    Array.Copy(_rawData.ToArray(), 5, data, 0, _GetDataLength());
                    _foundPackets.Enqueue(new RawAuxPacket(src, dst, cmd, data, _isExtened));
                }
            }
            _rawData.Clear();

        }

    }
}
