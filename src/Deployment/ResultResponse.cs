/*
 * Decodes the result reply that Response.Parse routes here, using the same layout as
 * ErrorResponse. The layout is a 2-byte length of 7, a byte equal to 1, a 2-byte size of 4, then a
 * 4-byte code. Any mismatch throws ArgumentException.
 */
using System;

namespace App.Deployment {
    class ResultResponse : Response {
        const int Length = 0x7;
        internal const int ResultOk = 0x1;
        internal const int ResultFailed = 0x2;
        const int ResultCodeSize = 0x1;

        internal ResultResponse(byte[] data, int offset)
            : base() {
            if (data == null || data.Length < offset + Length)
                throw new ArgumentException();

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

            // The code is stored unchecked. ResultOk (1) and ResultFailed (2) are the two values
            // this class names.
            ResultCode = System.BitConverter.ToUInt32(data, offset);
        }

        internal uint ResultCode {
            get;
            private set;
        }
    }
}
