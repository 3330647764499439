namespace MediaManager
{
    /// <summary>
    /// Name and free space of a portable device, as given to the constructor.
    /// </summary>
    public class PortableDeviceInfo
    {
        public string Name;
        public int FreeSize;

        public PortableDeviceInfo(string name, int freeSize)
        {
            Name = name;
            FreeSize = freeSize;
        }
    }
}
