// Adapter over the DotNetZip package's CRC-32 (Ionic.Crc.CRC32): the game takes the CRC-32 of a name's
// UTF-8 bytes as a numeric id (new CRC32(name), converted to uint).
using System.Text;

public class CRC32
{
	private readonly uint m_value;

	public CRC32(string text)
	{
		byte[] bytes = Encoding.UTF8.GetBytes(text ?? string.Empty);
		Ionic.Crc.CRC32 crc = new Ionic.Crc.CRC32();
		crc.SlurpBlock(bytes, 0, bytes.Length);
		m_value = (uint)crc.Crc32Result;
	}

	public uint Value { get { return m_value; } }

	public static implicit operator uint(CRC32 crc)
	{
		return crc.m_value;
	}

	public override string ToString()
	{
		return m_value.ToString();
	}
}
