// Stand-in for the platform's RijndaelManaged (System.Security.Cryptography) of the Mono runtime
// the game shipped on, which also runs Rijndael with 192- and 256-bit blocks; .NET's own class
// only takes 128-bit blocks. The cipher itself is BouncyCastle's Rijndael engine, in CBC mode,
// with the padding asked for (PKCS7, ISO 10126, zeros or none).
using System;
using System.Security.Cryptography;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Modes;
using Org.BouncyCastle.Crypto.Paddings;
using Org.BouncyCastle.Crypto.Parameters;

/// <summary>
/// Creates encryptors and decryptors that run BouncyCastle's Rijndael engine with 128-, 192- or
/// 256-bit blocks. The Mode property is never read, so every transform runs CBC, whereas the
/// platform class also offers ECB and CFB.
/// </summary>
public sealed class RijndaelManaged : SymmetricAlgorithm
{
	public RijndaelManaged()
	{
		LegalBlockSizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
		LegalKeySizesValue = new KeySizes[] { new KeySizes(128, 256, 64) };
		BlockSizeValue = 128;
		FeedbackSizeValue = 128;
		KeySizeValue = 256;
		ModeValue = CipherMode.CBC;
		PaddingValue = PaddingMode.PKCS7;
	}

	public override ICryptoTransform CreateEncryptor(byte[] rgbKey, byte[] rgbIV)
	{
		return new RijndaelTransform(true, BlockSize, Padding, rgbKey, rgbIV);
	}

	public override ICryptoTransform CreateDecryptor(byte[] rgbKey, byte[] rgbIV)
	{
		return new RijndaelTransform(false, BlockSize, Padding, rgbKey, rgbIV);
	}

	public override void GenerateKey()
	{
		KeyValue = RandomNumberGenerator.GetBytes(KeySize / 8);
	}

	public override void GenerateIV()
	{
		IVValue = RandomNumberGenerator.GetBytes(BlockSize / 8);
	}

	private sealed class RijndaelTransform : ICryptoTransform
	{
		private readonly BufferedBlockCipher m_cipher;
		private readonly int m_blockBytes;

		public RijndaelTransform(bool encrypt, int blockBits, PaddingMode padding, byte[] key, byte[] iv)
		{
			if (key == null || iv == null)
				throw new CryptographicException("Rijndael needs a key and an IV");
			if (iv.Length * 8 != blockBits)
				throw new CryptographicException("The IV must be as long as a block");
			m_blockBytes = blockBits / 8;
			IBlockCipher cbc = new CbcBlockCipher(new RijndaelEngine(blockBits));
			switch (padding)
			{
				case PaddingMode.None:
					m_cipher = new BufferedBlockCipher(cbc);
					break;
				case PaddingMode.Zeros:
					m_cipher = new PaddedBufferedBlockCipher(cbc, new ZeroBytePadding());
					break;
				case PaddingMode.ISO10126:
					m_cipher = new PaddedBufferedBlockCipher(cbc, new ISO10126d2Padding());
					break;
				case PaddingMode.ANSIX923:
					m_cipher = new PaddedBufferedBlockCipher(cbc, new X923Padding());
					break;
				default:
					m_cipher = new PaddedBufferedBlockCipher(cbc, new Pkcs7Padding());
					break;
			}
			m_cipher.Init(encrypt, new ParametersWithIV(new KeyParameter(key), iv));
		}

		public int InputBlockSize { get { return m_blockBytes; } }
		public int OutputBlockSize { get { return m_blockBytes; } }
		public bool CanTransformMultipleBlocks { get { return true; } }
		/// <summary>
		/// False here, whereas the platform's Rijndael transform reports true.
		/// </summary>
		public bool CanReuseTransform { get { return false; } }

		public int TransformBlock(byte[] inputBuffer, int inputOffset, int inputCount, byte[] outputBuffer, int outputOffset)
		{
			return m_cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, outputBuffer, outputOffset);
		}

		public byte[] TransformFinalBlock(byte[] inputBuffer, int inputOffset, int inputCount)
		{
			byte[] output = new byte[m_cipher.GetOutputSize(inputCount)];
			int written = m_cipher.ProcessBytes(inputBuffer, inputOffset, inputCount, output, 0);
			try
			{
				written += m_cipher.DoFinal(output, written);
			}
			catch (InvalidCipherTextException e)
			{
				throw new CryptographicException(e.Message, e);
			}
			if (written != output.Length)
				Array.Resize(ref output, written);
			return output;
		}

		public void Dispose()
		{
		}
	}
}
