/*
 * Declares the shared packet contract: a timestamp and a sent flag.
 */
using System;

namespace BeldaRix
{
    namespace DataTypes
    {
        public interface IPacket { DateTime timeStamp { get; } bool isTx { get; } }
    }
}
