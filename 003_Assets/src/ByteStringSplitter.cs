/*
 * Splits a protobuf ByteString into consecutive chunks of at most chunkSize bytes, each copied
 * into its own ByteString; empty input gives an empty list.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;

public class ByteStringSplitter
{
    public static List<ByteString> SplitByteString(ByteString byteString, int chunkSize)
    {
        List<ByteString> byteStrings = new List<ByteString>();
        byte[] data = byteString.ToByteArray();
        int totalLength = data.Length;

        for (int i = 0; i < totalLength; i += chunkSize)
        {
            // The last chunk holds the remainder: 10 bytes with a chunkSize of 4 give chunks of 4,
            // 4 and 2 bytes.
            int currentChunkSize = Math.Min(chunkSize, totalLength - i);
            byte[] chunkData = new byte[currentChunkSize];
            Array.Copy(data, i, chunkData, 0, currentChunkSize);
            byteStrings.Add(ByteString.CopyFrom(chunkData));
        }

        return byteStrings;
    }
}
