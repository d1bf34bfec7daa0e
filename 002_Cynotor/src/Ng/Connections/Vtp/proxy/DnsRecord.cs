namespace Cynotor.Ng.Connections.Vtp.proxy
{
    /// <summary>
    /// A DNS name supplied by the PAS, with the settings it was supplied for.
    /// </summary>
    public class DnsRecord
    {
        public string Name { get; private set; }
        public ISettings Settings { get; private set; }

        public DnsRecord(string name, ISettings settings)
        {
            Name = name;
            Settings = settings;
        }
    }
}
