/*
 * Reverses the byte order of 16-, 32- and 64-bit integers, for example to convert between
 * little-endian and big-endian layouts. Each method takes the value's bytes from BitConverter,
 * copies them in mirrored order and rebuilds the integer. Because GetBytes and the To methods
 * share one byte order, the swap happens on any machine. For example,
 * ReverseBytesInt32(0x01020304) returns 0x04030201, and applying a method twice returns the
 * original value.
 */
using System;

namespace GeneralServices
{
    public class ReversDataBytes
    {
        public static Int64 ReverseBytesInt64(Int64 value)
        {
            // Get the bytes from the integer
            byte[] bytes = BitConverter.GetBytes(value);

            // Reverse the bytes
            byte[] reversedBytes = new byte[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
            {
                // Output byte i takes input byte Length-1-i: for 8 bytes, 0 takes 7, 1 takes 6,
                // and so on down to 7 taking 0.
                reversedBytes[i] = bytes[bytes.Length - (i + 1)];
            }

            // Convert back to an integer
            value = BitConverter.ToInt64(reversedBytes, 0);

            return value;
        }


        public static int ReverseBytesInt32(int value)
        {
            // Get the bytes from the integer
            byte[] bytes = BitConverter.GetBytes(value);

            // Reverse the bytes
            byte[] reversedBytes = new byte[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
            {
                reversedBytes[i] = bytes[bytes.Length - (i + 1)];
            }

            // Convert back to an integer
            value = BitConverter.ToInt32(reversedBytes, 0);

            return value;
        }

        public static Int16 ReverseBytesInt16(Int16 value)
        {

            byte[] bytes = BitConverter.GetBytes(value);
            byte[] reversedBytes = new byte[bytes.Length];
            for (int i = 0; i < bytes.Length; i++)
            {
                reversedBytes[i] = bytes[bytes.Length - (i + 1)];
            }

            value = BitConverter.ToInt16(reversedBytes, 0);

            return value;
        }


    }
}
