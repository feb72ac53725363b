/*
 * Tests the framing of Datagram. A frame is the marker C4 D7, then type, id, command, data length,
 * the data, and a two-byte checksum. Prepare builds a request, and IsValid accepts a frame only
 * when every one of these parts fits. Response builds a pager's answer from Prepare's request by
 * changing the type byte. Checksum then has to sum the frame again, because changing the type byte
 * invalidates the old checksum.
 */
using System.Collections.Generic;
using System.Linq;
using Miviro.SiriusConfig.Config;
using Xunit;
using static Miviro.SiriusConfig.Enums;

namespace SIRIUScfg.Tests
{
    public class DatagramTests
    {
        /// <summary>
        /// A pager's answer: Prepare's framing with the response type and the checksum summed again.
        /// </summary>
        internal static byte[] Response(byte id, Cmd cmd, params byte[] data)
        {
            byte[] tlg = Datagram.Prepare(cmd, id, data.ToList());
            tlg[2] = (byte)DatagramType.response;
            Checksum(tlg);
            return tlg;
        }

        /// <summary>
        /// Sums every byte from the type byte (index 2) up to the checksum and stores the total low
        /// byte first. It must run after any byte of the frame has changed.
        /// </summary>
        private static void Checksum(byte[] tlg)
        {
            int sum = 0;
            for (int i = 2; i < tlg.Length - 2; i++) sum += tlg[i];
            tlg[tlg.Length - 2] = (byte)(sum & 0xFF);
            tlg[tlg.Length - 1] = (byte)(sum >> 8);
        }

        [Fact]
        public void PrepareFramesRequestAndItsChecksum()
        {
            byte[] tlg = Datagram.Prepare(Cmd.writeBtn, 7, 2, 1, new List<byte> { 0xFF, 0xFF });
            // Worked sum: 0x01 + 7 + 0x05 + 4 + 2 + 1 + 0xFF + 0xFF = 530 = 0x212, which is stored
            // as 0x12, 0x02. The length 4 counts the position, the count and the two items.
            Assert.Equal(new byte[] { 0xC4, 0xD7, 0x01, 7, 0x05, 4, 2, 1, 0xFF, 0xFF, 0x12, 0x02 }, tlg);
            // Items follow the position and count only for writeBtn.
            Assert.Equal(new byte[] { 0xC4, 0xD7, 0x01, 7, 0x04, 2, 2, 1, 0x11, 0x00 }, Datagram.Prepare(Cmd.readBtn, 7, 2, 1, new List<byte> { 0xFF }));
        }

        [Fact]
        public void IsValidTakesResponseAndUnsolicited()
        {
            Assert.True(Datagram.IsValid(Response(9, Cmd.readInfo, 1, 2, 3), 9, out DatagramType type, out Cmd cmd, out List<byte> data));
            Assert.Equal(DatagramType.response, type);
            Assert.Equal(Cmd.readInfo, cmd);
            Assert.Equal(new byte[] { 1, 2, 3 }, data);

            byte[] unsolicited = Response(0, Cmd.receiveBtn, 5, 0, 0x40);
            // The type is changed after Response, so the checksum has to be summed again.
            unsolicited[2] = (byte)DatagramType.unsolicited;
            Checksum(unsolicited);
            // Id 0 asks for any id.
            Assert.True(Datagram.IsValid(unsolicited, 0, out type, out _, out _));
            Assert.Equal(DatagramType.unsolicited, type);
        }

        [Fact]
        public void IsValidRejectsBadDatagrams()
        {
            // Each frame below breaks exactly one rule: a wrong second marker byte, request type
            // instead of response, id 8 where 9 is asked for, a flipped checksum bit, or a cut
            // length. The cut frame keeps 9 of its 10 bytes (6 header, 2 data, 2 checksum), so it
            // loses the high checksum byte.
            byte[] marker = Response(9, Cmd.readInfo, 1);
            marker[1] = 0xD8;
            Checksum(marker);
            byte[] request = Datagram.Prepare(Cmd.readInfo, 9, new List<byte> { 1 });
            byte[] checksum = Response(9, Cmd.readInfo, 1);
            checksum[checksum.Length - 1] ^= 1;
            byte[] shortened = Response(9, Cmd.readInfo, 1, 2).Take(9).ToArray();

            Assert.False(Datagram.IsValid(marker, 9, out _, out _, out _));
            Assert.False(Datagram.IsValid(request, 9, out _, out _, out _));
            Assert.False(Datagram.IsValid(Response(8, Cmd.readInfo, 1), 9, out _, out _, out _));
            Assert.False(Datagram.IsValid(checksum, 9, out _, out _, out _));
            Assert.False(Datagram.IsValid(shortened, 9, out _, out _, out _));
            // A null frame is rejected, and the out values are set to unknown and undefined rather
            // than left over from an earlier call.
            Assert.False(Datagram.IsValid(null, 9, out DatagramType type, out Cmd cmd, out _));
            Assert.Equal(DatagramType.unknown, type);
            Assert.Equal(Cmd.undefined, cmd);
        }
    }
}
