using System;
using System.IO;
using System.Text;
using CustomClasses.ReadWrite;

/// <summary>
/// Extension methods that help to read/write specialised data types using a <see cref="BinaryWriter"/> and <see cref="BinaryReader"/>.
/// </summary>
internal static class BinaryReaderWriterExtensions
{

#region BYTE3
    /// <summary>
    /// Writes x, y and z as one byte each, 3 bytes in all, in the order ReadByte3 reads them back.
    /// </summary>
    internal static void Write( this BinaryWriter writer, Byte3 byte3 )
    {
        writer.Write( byte3.x );
        writer.Write( byte3.y );
        writer.Write( byte3.z );
    }

    internal static Byte3 ReadByte3( this BinaryReader reader )
    {
        return new Byte3( reader.ReadByte(), reader.ReadByte(), reader.ReadByte() );
    }
    #endregion

    #region STRING_8BIT_LEN
    /// <summary>
    /// The string will be encoded to a byte array in ascii format. The first byte will determine the length of the subsequent bytes. 
    /// </summary>
    internal static void WriteStringByteLength( this BinaryWriter writer, string str )
    {
        // Null and empty strings are both written as a single zero length byte and read back as an
        // empty string.
        if ( string.IsNullOrEmpty( str ) )
        {
            writer.Write( (byte)0 );
            return;
        }

        // The length byte is a cast, so strings over 255 chars wrap: 300 chars writes a length of
        // 44 followed by 300 bytes, which puts the stream out of step. The length counts chars,
        // which matches the byte count because ASCII gives one byte per char.
        writer.Write( (byte)str.Length );
        writer.Write( Encoding.ASCII.GetBytes( str ) );
    }

    /// <summary>
    /// Reads the first byte to determine the length of the following bytes. After which, the bytes are Decoded into a <see langword="string"/>. 
    /// </summary>
    internal static string ReadStringByteLength( this BinaryReader reader )
    {
        // If the stream ends early, ReadBytes returns fewer bytes, so the string comes back
        // shorter.
        byte length = reader.ReadByte();
        return Encoding.ASCII.GetString( reader.ReadBytes( length ) );
    }

    /// <summary>
    /// Reads the first byte to determine the length of the following bytes. After which, the bytes are Decoded into a <see langword="string"/>. 
    /// </summary>
    internal static string ReadStringByteLength( this FastBinaryReader reader )
    {
        byte length = reader.ReadByte();
        return Encoding.ASCII.GetString( reader.ReadBytes( length ) );
    }




    #endregion

    #region STRING_16BIT_LEN
    /// <summary>
    /// The string will be encoded to a byte array in ascii format. The first 2 bytes will determine the length of the subsequent bytes. 
    /// </summary>
    internal static void WriteStringUInt16Length( this BinaryWriter writer, string str )
    {
        // Null and empty strings are both written as a 2 byte zero length.
        if ( string.IsNullOrEmpty( str ) )
        {
            writer.Write( (UInt16)0 );
            return;
        }

        // The cast wraps at 65535 chars: 70000 chars is written as a length of 4464.
        writer.Write( (UInt16)str.Length );
        writer.Write( Encoding.ASCII.GetBytes( str ) );
    }

    /// <summary>
    /// Reads the first 2 bytes to determine the length of the following bytes. After which, the bytes are Decoded into a <see langword="string"/>. 
    /// </summary>
    internal static string ReadStringUInt16Length( this BinaryReader reader )
    {
        UInt16 length = reader.ReadUInt16();
        return Encoding.ASCII.GetString( reader.ReadBytes( length ) );
    }

    /// <summary>
    /// Reads the first 2 bytes to determine the length of the following bytes. After which, the bytes are Decoded into a <see langword="string"/>. 
    /// </summary>
    internal static string ReadStringUInt16Length( this FastBinaryReader reader )
    {
        UInt16 length = reader.ReadUInt16();
        return Encoding.ASCII.GetString( reader.ReadBytes( length ) );
    }

    #endregion

    #region STRING_24BIT_LEN
    /// <summary>
    /// The string will be encoded to a byte array in ascii format. The first 3 bytes will determine the length of the subsequent bytes. 
    /// </summary>
    internal static void WriteStringUInt24Length( this BinaryWriter writer, string str )
    {
        // Null and empty strings are both written as a 3 byte zero length.
        if ( string.IsNullOrEmpty( str ) )
        {
            int24Serializer.WriteUInt24( writer, 0 );
            return;
        }

        // The length must fit in 24 bits, which is at most 16777215 chars.
        int24Serializer.WriteUInt24( writer, (UInt32)str.Length );
        writer.Write( Encoding.ASCII.GetBytes( str ) );
    }

    /// <summary>
    /// Reads the first 3 bytes to determine the length of the following bytes. After which, the bytes are Decoded into a <see langword="string"/>. 
    /// </summary>
    internal static string ReadStringUInt24Length( this BinaryReader reader )
    {
        UInt32 length = int24Serializer.ReadUInt24( reader );
        return Encoding.ASCII.GetString( reader.ReadBytes( (int)length ) );
    }

    /// <summary>
    /// Reads the first 3 bytes to determine the length of the following bytes. After which, the bytes are Decoded into a <see langword="string"/>. 
    /// </summary>
    internal static string ReadStringUInt24Length( this FastBinaryReader reader )
    {
        UInt32 length = reader.ReadUInt24();
        return Encoding.ASCII.GetString( reader.ReadBytes( (int)length ) );
    }
    #endregion
}
