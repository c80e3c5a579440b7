/*
 * Defines the save file layout and the static store behind it. A file holds a fixed header of four
 * signature ints and a version, then a variable header with a tick count and, from version 2, a
 * cloud flag. After the headers comes game data that may be Rijndael-encrypted with a 256-bit
 * block. OBROFENSaveData converts its static dictionary to and from bytes with SharpSerializer,
 * and SavedFile adds the headers and encryption. InitCryptoSource must run before any encrypting
 * or decrypting.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Globalization;
using System.Security;
using System.Security.Cryptography;
using System.Text;
using Polenter.Serialization;

public class FileHeaderFixed
{
    public const int SAVED_FILE_VERSION = 2;
    public const int SAVED_FILE_INVALID_VERSION = -1;
  
    /// <summary>
    /// Starts out invalid, but the constructor sets it to the current version straight away.
    /// </summary>
    private int m_version = SAVED_FILE_INVALID_VERSION;
    /// <summary>
    /// Must stay the same length as SAVED_FILE_SIGNATURE, since ResetToCurrentVersion copies by
    /// that array's length.
    /// </summary>
    private int[] m_signature = new int[4];

    /// <summary>
    /// File signature. Expects that there will always be 4 integers in the signature
    /// </summary>
    public static int[] SAVED_FILE_SIGNATURE = new int[] { 0x1234, 0x4567, 0x89AB, 0xCDEF };
    
    public int Version { get { return m_version; } }

    public FileHeaderFixed()
    {
        ResetToCurrentVersion();
    }
    
    public void ResetToCurrentVersion()
    {
        m_version = SAVED_FILE_VERSION;
        for (int i = 0; i < SAVED_FILE_SIGNATURE.Length; i++)
            m_signature[i] = SAVED_FILE_SIGNATURE[i];
    }

    /// <summary>
    /// Always reads four ints, and reads the version only when they match the signature. On a
    /// mismatch the version stays invalid while 16 bytes have been consumed, so callers rewind.
    /// </summary>
    public void Read(BinaryReader br)
    {
        for (int i = 0; i < m_signature.Length; i++)
            m_signature[i] = br.ReadInt32();
        
        // if our newly loaded signature does not match the current one, set our version to invalid
        if (m_signature.Length == FileHeaderFixed.SAVED_FILE_SIGNATURE.Length)
        {
            for (int i = 0; i < m_signature.Length; i++)
            {
                if (m_signature[i] != FileHeaderFixed.SAVED_FILE_SIGNATURE[i])
                {
                    m_version = SAVED_FILE_INVALID_VERSION;
                    break;
                }
            }
        }
        else
        {
            m_version = SAVED_FILE_INVALID_VERSION;
        }

        if (m_version != SAVED_FILE_INVALID_VERSION)
        {
            m_version = br.ReadInt32();
        }
    }

    /// <summary>
    /// Writes 16 signature bytes and a 4-byte version, the layout Read expects.
    /// </summary>
    public void Write(BinaryWriter br)
    {
        for (int i = 0; i < m_signature.Length; i++)
            br.Write(m_signature[i]);

        br.Write(m_version);
    }

    public string ToString()
    {
        return ("Version=" + m_version.ToString());
    }
}

public class FileVariableHeader
{
    /// <summary>
    /// Values are boxed, so each getter unboxes with its exact type (ulong, bool). A missing key
    /// reads as 0 or false.
    /// </summary>
    private Dictionary<string, object> m_dict = new Dictionary<string, object>();

    public FileVariableHeader()
    {
    }

    public ulong TickCount
    { 
        get 
        {
            return m_dict.ContainsKey("tickCount") == true ? (ulong)m_dict["tickCount"] : 0uL; 
        }
        set
        {
            m_dict["tickCount"] = value;
        }
    }

    public bool FromCloud
    {
        get
        {
            return m_dict.ContainsKey("fromCloud") == true ? (bool)m_dict["fromCloud"] : false;
        }
        set
        {
            m_dict["fromCloud"] = value;
        }
    }

    public void ResetToCurrentVersion()
    {
        m_dict["tickCount"] = 0uL;
        m_dict["fromCloud"] = false;
    }

    /// <summary>
    /// Writes nothing for an invalid version. Version 1 has only the 8-byte tick count and version
    /// 2 adds a 1-byte flag; Read must be given the same version.
    /// </summary>
    public void Write(BinaryWriter bw, int version)
    {
        if (version == FileHeaderFixed.SAVED_FILE_INVALID_VERSION)
            return;
                
        bw.Write(TickCount);

        // only write this if it's a later version
        if (version > 1)
        {
            bw.Write(FromCloud);
        }
    }
    
    public void Read(BinaryReader br, int version)
    {
        if (version == FileHeaderFixed.SAVED_FILE_INVALID_VERSION)
            return;

        // Version 1 files leave fromCloud unset, so FromCloud reads false.
        m_dict["tickCount"] = br.ReadUInt64();

        // only read this if it's a later version
        if (version > 1)
        {
            m_dict["fromCloud"] = br.ReadBoolean();
        }
    }

    public string ToString()
    {
        return ("TickCount=" + TickCount.ToString() + "; FromCloud=" + FromCloud.ToString());
    }

}

/// <summary>
/// Holds the headers and game-data bytes of one save and moves them between streams, files and
/// buffers. m_bEncryptedData tells whether m_gameData holds ciphertext.
/// </summary>
public class SavedFile
{
    /// <summary>
    /// The file header
    /// </summary>
    private FileHeaderFixed m_fixedHeader;
    private FileVariableHeader m_variableSizeHeader;

    /// <summary>
    /// The OBROFENSavedFile binary data that will be written out to the file.
    /// </summary>
    private byte[] m_gameData;

    /// <summary>
    /// True if the game data is encrypted
    /// </summary>
    private bool m_bEncryptedData;

    public SavedFile()
    {
        m_fixedHeader = new FileHeaderFixed();
        m_variableSizeHeader = new FileVariableHeader();
        m_gameData = null;
    }

    public FileHeaderFixed FixedHeader { get { return m_fixedHeader; } }
    public FileVariableHeader VariableSizeHeader { get { return m_variableSizeHeader; } }
    /// <summary>
    /// True only when the last header read found a matching signature, or when the header was built
    /// or reset in memory.
    /// </summary>
    public bool IsVersionValid { get { return m_fixedHeader.Version != FileHeaderFixed.SAVED_FILE_INVALID_VERSION; } }
    public byte[] GameData { get { return m_gameData; } }
    public bool EncryptedData { get { return m_bEncryptedData; } }

    public void ResetHeadersToCurrentVersion()
    {
        m_fixedHeader.ResetToCurrentVersion();
        m_variableSizeHeader.ResetToCurrentVersion();
    }

    /// <summary>
    /// Set the game data, which is not encrypted.
    /// </summary>
    public void SetNonEncryptedGameData(byte[] gameData)
    {
        // Keeps a reference to the caller's array, not a copy.
        m_gameData = gameData;
        m_bEncryptedData = false;
    }

    /// <summary>
    /// Write to file
    /// </summary>
    public void Write(Stream stream, bool bEncrypted)
    {
        // Disposing the BinaryWriter also closes the caller's stream. Headers go through the
        // writer and the game data straight to the stream.
        using (BinaryWriter bwFile = new BinaryWriter(stream))
        {
            // write out data
            m_fixedHeader.Write(bwFile);
            m_variableSizeHeader.Write(bwFile, m_fixedHeader.Version);

            using (MemoryStream memstream = new MemoryStream())
            {
                // encrypt if necessary
                if (bEncrypted)
                    EncryptGameData();
                            
                stream.Write(m_gameData, 0, m_gameData.Length);
            }
        }
    }

    /// <summary>
    /// Read an encrypted save file from disk
    /// </summary>
    public void ReadFromEncryptedFile(string filename)
    {
        // Any exception from opening or decrypting is caught and dropped. After a failure GameData
        // keeps what it held before, which is null for a new SavedFile.
        try
        {
            using (FileStream fin = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
            {
                using (BinaryReader brin = new BinaryReader(fin))
                {
                    // Read in the fixed header and variable length header
                    ReadFileHeaderFromBinaryStream(brin);

                    // Abort if the data file is an earlier version, return date file pointer back to start
                    if (!IsVersionValid)
                    {
                        // A file without the signature is treated as bare ciphertext, so
                        // decryption starts again from byte zero.
                        fin.Position = 0;
                    }
                    
                    // Read in file game data.
                    RijndaelManaged myRijndael = new RijndaelManaged();
                    // Block size, padding, key and IV must match EncryptGameData; the 256-bit
                    // block needs the 32-byte IV that InitCryptoSource derives.
                    myRijndael.BlockSize = 256;
                    myRijndael.Padding = PaddingMode.ISO10126;

                    // Everything after the headers is ciphertext.
                    byte[] encryptedData = new byte[fin.Length - fin.Position];
                    fin.Read(encryptedData, 0, encryptedData.Length);

                    //Create a MemoryStream that is going to accept the decrypted bytes
                    using (MemoryStream msDecrypt = new MemoryStream())
                    {
                        //Create a CryptoStream through which we are going to be pumping our data. 
                        using (CryptoStream csStream = new CryptoStream(msDecrypt, myRijndael.CreateDecryptor(OBROFENSaveData.cryptoKey, OBROFENSaveData.cryptoIV), CryptoStreamMode.Write))
                        {
                            // FlushFinalBlock decrypts the last block and strips its padding
                            // before the plain bytes are taken from msDecrypt.
                            csStream.Write(encryptedData, 0, encryptedData.Length);
                            csStream.FlushFinalBlock();

                            msDecrypt.Position = 0;
                            m_gameData = msDecrypt.ToArray();
                            m_bEncryptedData = false;
                        }
                    }
                }
            }
        }
        catch (Exception)
        {
        }
    }

    /// <summary>
    /// Read a saved file from a binary file.
    /// </summary>
    public void ReadFromNonEncryptedBuffer(byte[] data)
    {
        // Follows the same header and rewind rules as the encrypted reader, but keeps the
        // remaining bytes as they are.
        using (System.IO.MemoryStream memstream = new System.IO.MemoryStream(data))
        {
            using (System.IO.BinaryReader br = new System.IO.BinaryReader(memstream))
            {
                // read in the header first
                ReadFileHeaderFromBinaryStream(br);

                // File is an earlier version, so don't read data
                if (!IsVersionValid)
                {
                    memstream.Position = 0;
                }

                // read in the whole file
                m_gameData = new byte[memstream.Length - memstream.Position];
                memstream.Read(m_gameData, 0, m_gameData.Length);
                m_bEncryptedData = false;
            }
        }
    }

    /// <summary>
    /// Reads only the headers, which updates Version and IsVersionValid, and leaves the game data
    /// untouched.
    /// </summary>
    public void RetrieveFileHeader(string filename)
    {
        using (FileStream stream = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.Read))
        {
            using (BinaryReader br = new BinaryReader(stream))
            {
                ReadFileHeaderFromBinaryStream(br);
            }
        }
    }

    public void RetrieveFileHeader(byte[] data)
    {
        using (MemoryStream memStream = new MemoryStream(data))
        {
            using (BinaryReader br = new BinaryReader(memStream))
            {
                ReadFileHeaderFromBinaryStream(br);
                br.Close();
            }
            memStream.Close();
        }
    }

    public string ToString()
    {
        return (string.Format("{0}; {1}; Encrypted={2}", m_fixedHeader.ToString(), m_variableSizeHeader.ToString(), m_bEncryptedData));    
    }

    /// <summary>
    /// Uses the shared key and IV, so it needs InitCryptoSource first. Errors are rethrown
    /// unchanged.
    /// </summary>
    private void EncryptGameData()
    {
        try
        {
            using (MemoryStream msEncrypt = new MemoryStream())
            {
                RijndaelManaged myRijndael = new RijndaelManaged();
                myRijndael.BlockSize = 256;
                myRijndael.Padding = PaddingMode.ISO10126;

                //Create a CryptoStream through which we are going to be pumping our data.  
                using (CryptoStream csStream = new CryptoStream(msEncrypt, myRijndael.CreateEncryptor(OBROFENSaveData.cryptoKey, OBROFENSaveData.cryptoIV), CryptoStreamMode.Write))
                {
                    //Write all data to the crypto stream and flush it.
                    csStream.Write(m_gameData, 0, m_gameData.Length);
                    csStream.FlushFinalBlock();

                    m_gameData = msEncrypt.ToArray();
                    m_bEncryptedData = true;
                }
            }
        }
        catch (Exception)
        {
            throw;
        }
    }

    /// <summary>
    /// A fresh fixed header stops a previous read's version from carrying over. The variable header
    /// is replaced only when the version is valid, so after an invalid file it keeps its old
    /// values.
    /// </summary>
    private void ReadFileHeaderFromBinaryStream(BinaryReader stream)
    {
        // create a new file header since we are don't know what version we are reading from
        m_fixedHeader = new FileHeaderFixed();
        m_fixedHeader.Read(stream);

        // Abort if the data file is an earlier version, return date file pointer back to start
        if (!IsVersionValid)
        {
            return;
        }

        m_variableSizeHeader = new FileVariableHeader();
        m_variableSizeHeader.Read(stream, m_fixedHeader.Version);
    }
}

public class OBROFENSaveData
{
    public OBROFENSaveData()
    {
    }

    /// <summary>
    /// One dictionary shared by every instance and by Dico; Deserialise swaps it and Serialize
    /// writes it.
    /// </summary>
    private static OBROFENDictionary s_data = new OBROFENDictionary();

    /// <summary>
    /// Both stay null until InitCryptoSource runs.
    /// </summary>
    public static byte[] cryptoKey = null;
    public static byte[] cryptoIV = null;

    public static DateTime TimeStamp
    {
        get
        {
            long savedTime = 0;
            if (s_data.ContainsKey("header.ts")) {
                // "header.ts" holds ticks as a digit string. NumberStyles.None allows only digits,
                // so a sign or whitespace throws FormatException. A missing key gives DateTime(0).
                savedTime = long.Parse(s_data["header.ts"].ToString(), NumberStyles.None);
            }
            return new DateTime(savedTime);
        }
    }
    public static OBROFENDictionary Dico { get { return s_data; } }

    /// <summary>
    /// Replaces s_data only when the bytes deserialize to an OBROFENDictionary. Errors and other
    /// result types are caught inside the try, leave the current data in place and return false.
    /// </summary>
    public bool Deserialise(SavedFile savedFile)
    {
        OBROFENDictionary data = null;

        //Deserialise game data back into data structure.
        try
        {
            using (MemoryStream msGameData = new MemoryStream(savedFile.GameData))
            {
                // Uses the same SizeOptimized binary settings as Serialize, which the round trip
                // depends on.
                SharpSerializerBinarySettings settings = new SharpSerializerBinarySettings(BinarySerializationMode.SizeOptimized);

                SharpSerializer serializer = new SharpSerializer(settings);
                data = (OBROFENDictionary)(serializer.Deserialize(msGameData));
            }
        }
        catch(Exception)
        {
        }

        if (data != null)
        {
            s_data = data;
        }

        return (data != null);
    }

    public byte[] Serialize()
    {
        using (MemoryStream msGameData = new MemoryStream())
        {
            SharpSerializerBinarySettings settings = new SharpSerializerBinarySettings(BinarySerializationMode.SizeOptimized);

            SharpSerializer serializer = new SharpSerializer(settings);
            serializer.Serialize(s_data, msGameData);

            return msGameData.ToArray();
        }
    }

    /// <summary>
    /// Derives the shared key and IV from srckey with Rfc2898DeriveBytes at 10 iterations. The salt
    /// is ",N" repeated eight times, where N is srckey's length; a 5-character key gives
    /// ",5,5,5,5,5,5,5,5".
    /// </summary>
    public static void InitCryptoSource(string srckey)
    {
        StringBuilder sb = new StringBuilder();

        for (int i = 0; i < 8; i++)
        {
            sb.Append("," + srckey.Length.ToString());
        }
        
        byte[] salt = Encoding.ASCII.GetBytes(sb.ToString());
        Rfc2898DeriveBytes deriver = new Rfc2898DeriveBytes(srckey, salt, 10);

        RijndaelManaged myRijndael = new RijndaelManaged();
        myRijndael.BlockSize = 256;

        // RijndaelManaged's default KeySize is 256 bits, so 32 key bytes are taken. The IV is the
        // next 32 bytes of the same derivation, matching the 256-bit block.
        cryptoKey = deriver.GetBytes(myRijndael.KeySize / 8);
        cryptoIV = deriver.GetBytes(myRijndael.BlockSize / 8);
    }
}
