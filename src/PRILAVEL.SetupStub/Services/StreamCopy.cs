/*
 * Copies exactly a given number of bytes from one stream to another in 1 MiB chunks. When a hash
 * is supplied, each chunk is fed into it before it is written.
 */
using System.Security.Cryptography;

namespace PRILAVEL.SetupStub.Services;

internal static class StreamCopy
{
    public static async Task CopyRangeAsync(Stream source, Stream destination, long length, IncrementalHash? hash, CancellationToken cancellationToken)
    {
        const int size = 1024 * 1024;
        var buffer = new byte[size];
        var remaining = length;
        while (remaining > 0)
        {
            // The cast is safe because the minimum never exceeds the buffer size. A length of zero
            // or less copies nothing.
            var wanted = (int)Math.Min(buffer.Length, remaining);
            var read = await source.ReadAsync(buffer.AsMemory(0, wanted), cancellationToken);
            if (read == 0)
            {
                // The source ran out before length bytes were read, so the copy stops instead of
                // writing a short result.
                throw new EndOfStreamException("The setup package ended unexpectedly.");
            }
            hash?.AppendData(buffer, 0, read);
            await destination.WriteAsync(buffer.AsMemory(0, read), cancellationToken);
            remaining -= read;
        }
    }
}
