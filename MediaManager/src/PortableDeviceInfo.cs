/*
 * Holds a device name and its free size as public fields set by the constructor.
 */
namespace MediaManager
{
    public class PortableDeviceInfo
    {
        public string Name;
        public long FreeSize;

        public PortableDeviceInfo(string name, long freeSize)
        {
            Name = name;
            FreeSize = freeSize;
        }
    }
}
