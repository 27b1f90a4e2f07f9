/*
 * Decodes the error reply that Response.Parse routes here. Any mismatch with the expected layout
 * throws ArgumentException, which Parse turns into null.
 */
using System;

namespace App.Deployment {
    class ErrorResponse : Response {
        const int Length = 0x7;
        const int ResultCodeSize = 0x1;

        internal ErrorResponse(byte[] data, int offset)
            : base() {
            if (data == null || data.Length < offset + Length)
                throw new ArgumentException();

            // Starting at offset, the layout is: a 2-byte length equal to 7 (the 1 + 2 + 4 bytes
            // after it), then a byte equal to 1, then a 2-byte size equal to 4, then the 4-byte
            // code. Values are read in host byte order.
            int length = System.BitConverter.ToInt16(data, offset);
            offset += 0x2;
            if (length != Length)
                throw new ArgumentException();

            if (data[offset++] != ResultCodeSize)
                throw new ArgumentException();

            int len = System.BitConverter.ToInt16(data, offset);
            offset += 0x2;
            if (len != 0x4)
                throw new ArgumentException();

            ErrorCode = System.BitConverter.ToUInt32(data, offset);
        }

        internal uint ErrorCode {
            get;
            private set;
        }
    }
}
