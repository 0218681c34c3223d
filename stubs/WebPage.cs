// Stand-in for the web page's script: it puts samples in memory at an address that fits an int,
// as WebGL's 32-bit heap does, and makes the "address,count" payload it sends to Unity.
using System;
using System.Runtime.InteropServices;

public static class WebPage
{
    private static IntPtr memory;

    [DllImport("libc")]
    private static extern IntPtr mmap(IntPtr address, UIntPtr length, int protection, int flags, int file, IntPtr offset);

    public static string PutSamples(float[] samples)
    {
        if (memory == IntPtr.Zero)
        {
            // 1 MiB, readable and writable, private and anonymous, asked for at 256 MiB.
            memory = mmap(0x10000000, 1 << 20, 3, 0x22, -1, 0);
            if ((ulong)memory > int.MaxValue - (1 << 20))
            {
                throw new InvalidOperationException("No memory could be mapped below 2 GiB.");
            }
        }
        Marshal.Copy(samples, 0, memory, samples.Length);
        return $"{(int)memory},{samples.Length}";
    }
}
