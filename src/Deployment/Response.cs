/*
 * Classifies a received buffer by its first two bytes. Byte 0 must be 0x10. Byte 1 selects
 * ResultResponse (0x51) or ErrorResponse (0x52), and both decode from offset 2.
 */
using System;

namespace App.Deployment {
    abstract class Response {
        const byte AppDeploy = 0x51;
        const byte XbDeploy = 0x52;
        const byte Start = 0x10;

        protected Response() {
        }

        internal static Response Parse(byte[] data, int count) {
            if (data == null || count < 0x2 || data.Length < count || data[0] != Start)
                return null;
            // Trims the buffer to the bytes actually received, so the subclass length checks
            // ignore unused space. Only the parameter is reassigned; the caller's reference stays
            // as it was.
            Array.Resize(ref data, count);
            try {
                switch (data[1]) {
                    case AppDeploy:
                        return new ResultResponse(data, 2);

                    case XbDeploy:
                        return new ErrorResponse(data, 2);

                    default:
                        return null;
                }
            }
            catch (ArgumentException) {
                return null;
            }
        }
    }
}
