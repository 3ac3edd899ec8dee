using System.Text;

/// <summary>
/// Small class that helps to convert Device Registration Token,
/// provided by iOs, when user allows Push Notification
/// to a supported format.
/// </summary>
public class DeviceTokenConverter
{
    /// <summary>
    /// Supported conversion modes
    /// </summary>
    public enum Mode
    {
        UTF7,
        UTF8,
        UTF32,
        Unicode,
        ASCII,
        Hexadecimal
    }

    /// <summary>
    /// Hexadecimal is the default, so a converter built with the parameterless constructor returns
    /// hex text.
    /// </summary>
    private Mode _mode = Mode.Hexadecimal;

    /// <summary>
    /// Initializes a new instance of the <see cref="T:DeviceTokenConverter"/> class.
    /// </summary>
    public DeviceTokenConverter()
    {

    }

    /// <summary>
    /// Initializes a new instance of the <see cref="T:DeviceTokenConverter"/> class.
    /// </summary>
    /// <param name='convertMode'>
    /// Converter mode.
    /// </param>
    public DeviceTokenConverter(Mode convertMode)
    {
        ConvertMode = convertMode;
    }

    /// <summary>
    /// Gets or sets the convert mode.
    /// </summary>
    /// <value>
    /// The convert mode.
    /// </value>
    public Mode ConvertMode
    {
        get
        {
            return this._mode;
        }
        set
        {
            this._mode = value;
        }
    }

    /// <summary>
    /// Convert the specified input token, to string, using current mode
    /// </summary>
    /// <returns>
    /// The token converted to a readable string.
    /// </returns>
    /// <param name='token'>
    /// Token.
    /// </param>
    public string Convert(byte[] token)
    {
        // Only Hexadecimal gives a reversible text form; the Encoding modes decode the raw bytes
        // as characters, and Convert(string) always parses hex whatever the mode.
        switch (this._mode)
        {
            case Mode.Hexadecimal:
                {
                    return this.ConvertToHexString(token);
                }
            case Mode.ASCII:
                {
                    return Encoding.ASCII.GetString(token);
                }
            case Mode.UTF7:
                {
                    return Encoding.UTF7.GetString(token);
                }
            case Mode.UTF8:
                {
                    return Encoding.UTF8.GetString(token);
                }
            case Mode.UTF32:
                {
                    return Encoding.UTF32.GetString(token);
                }
            case Mode.Unicode:
                {
                    return Encoding.Unicode.GetString(token);
                }
            // Reached only for a Mode value cast from an integer outside the declared members.
            default:
                {
                    return string.Empty;
                }
        }
    }

    /// <summary>
    /// Convert the specified token, from string, to a raw byte array.
    /// </summary>
    /// <returns>
    /// The raw token, as a byte array.
    /// </returns>
    /// <param name='token'>
    /// Token.
    /// </param>
    public byte[] Convert(string token)
    {
        return this.ConvertToByteArray(token);
    }

    #region Hex conversions

    /// <summary>
    /// Converts the token to a HEX string.
    /// </summary>
    /// <returns>
    /// The hex as string.
    /// </returns>
    /// <param name='token'>
    /// Token.
    /// </param>
    string ConvertToHexString(byte[] token)
    {
        // Each byte becomes exactly two uppercase characters, so the output length is twice the
        // token length; an empty token gives an empty string.
        var builder = new StringBuilder();
        // One two-char buffer is reused for every byte; new string copies it before the next byte
        // overwrites it.
        var buffer = new char[2];

        for (var i = 0; i < token.Length; i++)
        {
            ByteToHexString(token[i], ref buffer);
            var str = new string(buffer);
            builder.Append(str);
        }

        return builder.ToString();
    }

    /// <summary>
    /// Converts the string token to a raw byte array.
    /// </summary>
    /// <returns>
    /// The byte array.
    /// </returns>
    /// <param name='token'>
    /// Token.
    /// </param>
    byte[] ConvertToByteArray(string token)
    {
        char[] buffer = new char[2];
        int tokenLength = token.Length;
        // Rounds up so an odd-length string still gets a byte for its last character, e.g. 5 chars
        // give 2 + 1 = 3 bytes.
        int numBytes = (tokenLength / 2) + (tokenLength % 2);
        byte[] result = new byte[numBytes];

        for (var i = 0; i < token.Length; i += 2)
        {
            buffer[0] = token[i];
            if (i + 1 < token.Length)
            {
                buffer[1] = token[i + 1];
            }
            else
            {
                // A lone trailing character is treated as the high nibble, e.g. "ABC" yields 0xAB,
                // 0xC0.
                buffer[1] = '0';
            }

            // i is always even, so i / 2 walks the result array one byte per character pair.
            HexStringToByte(buffer, ref result[i / 2]);
        }

        return result ;
    }

    /// <summary>
    /// Converts a raw bye to a HEX string.
    /// </summary>
    /// <param name='b'>
    /// The raw byte.
    /// </param>
    /// <param name='buffer'>
    /// The HEX string (buffer is provided from external.
    /// </param>
    private void ByteToHexString(byte b, ref char[] buffer)
    {
        // Low nibble goes second so the high nibble is printed first, e.g. 0x3C gives "3C".
        buffer[1] = HexValueToString((byte)(b & (byte)0x0F));
        buffer[0] = HexValueToString((byte)((b & (byte)0xF0) >> 4));
    }

    /// <summary>
    /// Converts a HEX string to a raw byte
    /// </summary>
    /// <param name='buffer'>
    /// The HEX string
    /// </param>
    /// <param name='b'>
    /// The raw byte.
    /// </param>
    void HexStringToByte(char[] buffer, ref byte b)
    {
        int secondByte = 0;
        // Callers always pass a two-element buffer, so the second nibble is always read.
        if (buffer.Length > 1)
        {
            secondByte = HexCharToInt(buffer[1]);
        }

        // High nibble shifted into the upper four bits, e.g. '3','C' gives (3 << 4) + 12 = 0x3C.
        b = (byte)((HexCharToInt(buffer[0]) << 4) + secondByte);
    }

    /// <summary>
    /// Converts a raw value (0 to 15) to a HEX char
    /// </summary>
    /// <returns>
    /// The HEX char.
    /// </returns>
    /// <param name='value'>
    /// The raw value.
    /// </param>
    char HexValueToString(byte value)
    {
        switch (value)
        {
            case 0:
                return '0';

            case 1:
                return '1';

            case 2:
                return '2';

            case 3:
                return '3';

            case 4:
                return '4';

            case 5:
                return '5';

            case 6:
                return '6';

            case 7:
                return '7';

            case 8:
                return '8';

            case 9:
                return '9';

            case 10:
                return 'A';

            case 11:
                return 'B';

            case 12:
                return 'C';

            case 13:
                return 'D';

            case 14:
                return 'E';

            case 15:
                return 'F';
        }

        // Only reachable for values above 15; ByteToHexString masks to 0..15 so it never gets
        // there.
        return 'X';
    }

    /// <summary>
    /// Converts a HEX char (part of a string) to a raw int 
    /// </summary>
    /// <returns>
    /// The HEX value.
    /// </returns>
    /// <param name='value'>
    /// The HEX char.
    /// </param>
    int HexCharToInt(char value)
    {
        // Only uppercase digits are recognised; lowercase letters and any other character map to 0
        // without error.
        switch (value)
        {
            case '0':
                return 0;

            case '1':
                return 1;

            case '2':
                return 2;

            case '3':
                return 3;

            case '4':
                return 4;

            case '5':
                return 5;

            case '6':
                return 6;

            case '7':
                return 7;

            case '8':
                return 8;

            case '9':
                return 9;

            case 'A':
                return 10;

            case 'B':
                return 11;

            case 'C':
                return 12;

            case 'D':
                return 13;

            case 'E':
                return 14;

            case 'F':
                return 15;
        }

        return 0;
    }

    #endregion
}
