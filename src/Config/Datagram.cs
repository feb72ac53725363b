using static Miviro.SiriusConfig.Enums;

using System;
using System.Collections.Generic;

namespace Miviro.SiriusConfig.Config
{
	/// <summary>
	/// Třída pro vytvoření, rozebrání a validaci datagramu pro konfigurátor.
	/// </summary>
	static class Datagram
	{
		/// <summary>
		/// Otestuje platnost raw dat z pohledu typu datagramu, datagram ID (byl-li specifikován) a kontrolního součtu. 
		/// Vrací true, pokud je datagram validní a na parametrech 'type', 'cmd' a 'data' vrací jeho rozebraný obsah. 
		/// V případě nevalidního datagramu vrací unknown/unknown/null a false.
		/// </summary>
		static internal Boolean IsValid(Byte[] tlg, Byte id, out DatagramType type, out Cmd cmd, out List<Byte> data)
		{
			type = DatagramType.unknown;
			cmd = Cmd.undefined;
			data = new List<byte>();

			// Byte 5 holds the payload length; a full datagram is header 6 + payload + 2 checksum
			// bytes, e.g. 3 data bytes give 11.
			UInt16 dataCount = (tlg != null && tlg.Length > 5) ? tlg[5] : (UInt16)0;   // Délka datové části

			if (tlg == null || tlg.Length < 8 || tlg.Length != dataCount + 8)
			{ // Špatný Datagram:
				return false;
			}
			// Nesprávná úvodní značka:	
			if (tlg[0] != 0xC4 || tlg[1] != 0xD7) { return false; }
			// Nesprávný Sub typ datagrams:
			type = (DatagramType)tlg[2];
			// Only responses and unsolicited messages are accepted; requests are rejected.
			if (type != DatagramType.response && type != DatagramType.unsolicited) { return false; }
			// Nesprávný Datagram ID
			if (id != 0 && id != tlg[3]) { return false; }
			// Nesprávný Datagram Command
			try { cmd = (Cmd)tlg[4]; } catch (Exception) { return false; }
			// Výpočet kontrolního součtu přijatého datagramu:
			UInt16 sum = (UInt16)((Byte)type + tlg[3] + (Byte)cmd + dataCount);
			// From here dataCount is the index of the checksum low byte, e.g. 3 data bytes put it
			// at 9.
			dataCount += 6;
			for (int i = 6; i < dataCount; ++i)
			{
				data.Add(tlg[i]);
				sum += tlg[i];
			}
			// The checksum is a 16-bit sum of bytes 2 through the end of the payload, sent
			// little-endian; the start marker is not summed.
			if ((Byte)(sum & 0xFF) != tlg[dataCount] || (Byte)(sum >> 8) != tlg[dataCount + 1]) { return false; }
			return true;
		}

		/// <summary>
		/// Připravuje tělo datagramu atd..
		/// </summary>
		static internal Byte[] Prepare(Cmd cmd, Byte id, Byte position, Byte numOfItems, List<Byte> items = null)
		{
			// Data
			List<Byte> tlgModel = new List<Byte>();
			// Payload always starts with position and item count; item bytes follow only for
			// writeBtn.
			tlgModel.Add(position);
			tlgModel.Add(numOfItems);
			if (cmd == Cmd.writeBtn && items != null)
			{
				tlgModel.AddRange(items);
			}

			// The length field is a single byte, so payloads over 255 bytes would wrap.
			Byte tlgCount = (Byte)tlgModel.Count;
			List<Byte> tlgToBeSend = new List<Byte>(tlgCount + 8);

			// Header
			tlgToBeSend.Add(0xC4);
			tlgToBeSend.Add(0xD7);
			tlgToBeSend.Add((Byte)DatagramType.request);
			tlgToBeSend.Add(id);
			tlgToBeSend.Add((Byte)cmd);
			tlgToBeSend.Add(tlgCount);
			tlgToBeSend.AddRange(tlgModel);

			// Checksum výpočet.
			UInt16 sum = 0;
			// Sums bytes 2 through the end of the payload, matching the checks in IsValid.
			for (Int32 i = 2; i < (tlgCount + 6); ++i)
			{
				sum += tlgToBeSend[i];
			}
			tlgToBeSend.Add((Byte)(sum & 0xFF));
			tlgToBeSend.Add((Byte)(sum >> 8));
			return tlgToBeSend.ToArray();
		}

		static internal Byte[] Prepare(Cmd cmd, Byte id, List<Byte> data)
		{
			// Same framing as the other overload, with the caller supplying the whole payload.
			Byte tlgCount = (Byte)data.Count;
			List<Byte> tlgToBeSend = new List<Byte>(tlgCount + 8);

			// Header
			tlgToBeSend.Add(0xC4);
			tlgToBeSend.Add(0xD7);
			tlgToBeSend.Add((Byte)DatagramType.request);
			tlgToBeSend.Add(id);
			tlgToBeSend.Add((Byte)cmd);
			tlgToBeSend.Add(tlgCount);
			tlgToBeSend.AddRange(data);

			// Checksum výpočet.
			UInt16 sum = 0;
			for (Int32 i = 2; i < (tlgCount + 6); ++i)
			{
				sum += tlgToBeSend[i];
			}
			tlgToBeSend.Add((Byte)(sum & 0xFF));
			tlgToBeSend.Add((Byte)(sum >> 8));
			return tlgToBeSend.ToArray();
		}
	}
}
