// Stand-in for the XNA Framework 3.1 storage: the one device keeps each container as a folder
// under a root folder that outlives the program (see Guide.EndShowStorageDeviceSelector).
using System;
using System.IO;

namespace Microsoft.Xna.Framework.Storage
{
    public class StorageDeviceNotConnectedException : Exception
    {
        public StorageDeviceNotConnectedException() : base("The storage device is not connected.") { }
    }

    public class StorageDevice
    {
        string root;
        internal StorageDevice(string root) { this.root = root; }
        internal string Root { get { return root; } }

        // Connected while the root folder exists; checked each time.
        public bool IsConnected { get { return Directory.Exists(root); } }

        public StorageContainer OpenContainer(string titleName)
        {
            if (titleName == null) throw new ArgumentNullException("titleName");
            if (!IsConnected) throw new StorageDeviceNotConnectedException();
            string folder = System.IO.Path.Combine(root, titleName);
            Directory.CreateDirectory(folder);
            return new StorageContainer(folder);
        }
    }

    public class StorageContainer : IDisposable
    {
        string path;
        internal StorageContainer(string path) { this.path = path; }
        public string Path { get { return path; } }
        public void Dispose() { }
    }
}
