
/*
 * Mutable holder for a device's id, name and default-communication flag; the constructor fills all
 * three, and public setters let callers change any of them later.
 */
namespace WinRTBase.Code.AudioHardware
{
    public class DeviceInfo
    {

        /// <summary>
        /// The arguments are stored exactly as given, with no checks, so id and name may be null or
        /// empty.
        /// </summary>
        public DeviceInfo(
            string id,
            string name,
            bool isDefaultCommunicationDevice)
        {
            this.Id = id;
            this.Name = name;
            this.IsDefaultCommunicationDevice = isDefaultCommunicationDevice;
        }
        public string Id
        {
            get;
            set;
        }
        public string Name
        {
            get;
            set;
        }
        public bool IsDefaultCommunicationDevice
        {
            get;
            set;
        }

    }
}
