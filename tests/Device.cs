using System;
using System.IO;
using Xunit;

// The stand-ins share one device folder named by an environment variable, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Prirovio.Tests
{
    /// <summary>
    /// A new, empty stand-in device folder (PRIROVIO_DEVICE, see stubs/native/device.h) for one
    /// test; removed again on Dispose.
    /// </summary>
    public sealed class Device : IDisposable
    {
        public string Folder { get; } = Path.Combine(Path.GetTempPath(), "prirovio-" + Guid.NewGuid().ToString("N"));

        public Device()
        {
            Directory.CreateDirectory(Folder);
            Environment.SetEnvironmentVariable("PRIROVIO_DEVICE", Folder);
        }

        public void Write(string name, string text) => File.WriteAllText(Path.Combine(Folder, name), text);

        public void Write(string name, byte[] bytes) => File.WriteAllBytes(Path.Combine(Folder, name), bytes);

        public byte[] Read(string name) => File.ReadAllBytes(Path.Combine(Folder, name));

        public void Dispose()
        {
            Environment.SetEnvironmentVariable("PRIROVIO_DEVICE", null);
            Directory.Delete(Folder, true);
        }
    }
}
