/*
 * Holds one numbered page of bytes plus sent and confirmed flags, both starting false.
 */
using System;

namespace Miviro.SiriusConfig
{
    public class PartSending
    {
        public byte[] Buffer { get; set; }
        public int PageNumber { get; set; }
        public bool Sended { get; set; } = false;
        public bool Confirmed { get; set; } = false;
        public PartSending()
        {

        }
    }
}
