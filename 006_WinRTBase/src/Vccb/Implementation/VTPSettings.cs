/*
 * Persists connection settings for the Vtp library in the app's local settings store, implementing
 * its ISettings interface through a single internal instance. Numbers are stored as their ToString
 * text passed through Code.Misc.Encrypt, and read back by decrypting and converting; -1 is
 * returned when the key is absent. Proxy lists and the options dictionary are serialized with
 * DataContractSerializer into binary XML, encrypted as bytes and stored. Reads reverse those steps
 * and return null when the key is missing. The collection setters ignore null, so a null argument
 * leaves the stored value unchanged, while the device id comes from the system rather than from
 * storage.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.Serialization;
using System.Xml;
using Cynotor.Ng.LogTrace;
using Cynotor.Ng.Connections.Vtp;
using Cynotor.Ng.Connections.Vtp.proxy;
using WinRTBase.Code;
using Windows.Storage;
using Windows.Security.ExchangeActiveSyncProvisioning;

namespace WinRTBase.Vccb.Implementation
{
    public class VTPSettings : Cynotor.Ng.Connections.Vtp.ISettings
    {
        /// <summary>
        /// The constructor is private, so this is the only instance that can exist.
        /// </summary>
        internal static readonly VTPSettings Instance = new VTPSettings();

        private VTPSettings()
        {

        }

        /// <summary>
        /// Writes obj as binary XML using the data contract of T, so the same T must be used when
        /// reading it back with DeserializeObject.
        /// </summary>
        public static byte[] SerializeObject<T>(T obj)
        {
            using (MemoryStream ms = new MemoryStream())
            {
                using (var writer = XmlDictionaryWriter.CreateBinaryWriter(ms))
                {
                    DataContractSerializer dcs = new DataContractSerializer(typeof (T));
                    dcs.WriteObject(writer, obj);
                    // Flush pushes the writer's buffered output into the stream; reading ms before
                    // it could return incomplete bytes.
                    writer.Flush();
                    return ms.ToArray();
                }
            }
        }

        /// <summary>
        /// Accepts only the binary XML written by SerializeObject. Max quotas remove the reader's
        /// size and depth limits so long proxy lists or large option sets are read whole, and data
        /// that does not match T's contract throws.
        /// </summary>
        public static T DeserializeObject<T>(byte[] xml)
        {
                using (var stream = new MemoryStream(xml))
                {
                    using (var reader = XmlDictionaryReader.CreateBinaryReader(stream, XmlDictionaryReaderQuotas.Max))
                    {
                        DataContractSerializer serializer = new DataContractSerializer(typeof(T));
                        return (T)serializer.ReadObject(reader);
                    }
                }
        }

        List<VtpSettings.Proxy> ISettings.GetEmergencyProxies()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // An absent key yields null rather than an empty list; the stored bytes are
                // decrypted before being deserialized, mirroring SetEmergencyProxies.
                if (ApplicationData.Current.LocalSettings.Values["vtp emergencyproxies"] != null)
                {
                    byte[] data = ApplicationData.Current.LocalSettings.Values["vtp emergencyproxies"] as byte[];
                    byte[] str = Code.Misc.Decrypt(data);
                    return DeserializeObject<List<VtpSettings.Proxy>>(str);
                }

                return null;
            }
        }

        List<VtpSettings.Proxy> ISettings.GetProxies()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // Same steps as the emergency list but under its own key, so the two lists are
                // stored and read independently.
                if (ApplicationData.Current.LocalSettings.Values["vtp proxies"] != null)
                {
                    byte[] data = ApplicationData.Current.LocalSettings.Values["vtp proxies"] as byte[];
                    byte[] str = Code.Misc.Decrypt(data);
                    return DeserializeObject<List<VtpSettings.Proxy>>(str);
                }

                return null;
            }
        }

        long ISettings.GetSearchPositionTime()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // An absent key gives -1, which is also what a stored -1 reads back as, so the two
                // cases look alike to the caller.
                if (ApplicationData.Current.LocalSettings.Values["vtp searchpositiontime"] != null)
                {
                    string test = ApplicationData.Current.LocalSettings.Values["vtp searchpositiontime"].ToString();
                    string value = Code.Misc.Decrypt(test);

                    // Text that does not decrypt to a number makes Convert.ToInt64 throw
                    // FormatException, which is not caught here.
                    return Convert.ToInt64(value);
                }

                return -1;
            }
        }

        int ISettings.GetTimedStartPosition()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                if (ApplicationData.Current.LocalSettings.Values["vtp timedstartposition"] != null)
                {
                    string test = ApplicationData.Current.LocalSettings.Values["vtp timedstartposition"].ToString();
                    string decryptedValue = Code.Misc.Decrypt(test);

                    // Parsed as a 32-bit value, matching SetTimedStartPosition, which stores an
                    // int; text beyond int range would throw OverflowException.
                    return Convert.ToInt32(decryptedValue);
                }

                return -1;
            }
        }

        long ISettings.GetTimedStartTime()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                if (ApplicationData.Current.LocalSettings.Values["vtp timedstarttime"] != null)
                {
                    string test = ApplicationData.Current.LocalSettings.Values["vtp timedstarttime"].ToString();
                    string value = Code.Misc.Decrypt(test);

                    return Convert.ToInt64(value);
                }

                return -1;
            }
        }

        long ISettings.GetTime()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                if (ApplicationData.Current.LocalSettings.Values["vtp time"] != null)
                {
                    string test = ApplicationData.Current.LocalSettings.Values["vtp time"].ToString();
                    string value = Code.Misc.Decrypt(test);

                    return Convert.ToInt64(value);
                }

                return -1;
            }
        }

        int ISettings.GetPosition()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                if (ApplicationData.Current.LocalSettings.Values["vtp position"] != null)
                {
                    string test = ApplicationData.Current.LocalSettings.Values["vtp position"].ToString();
                    string value = Code.Misc.Decrypt(test);

                    // Round-trip example: SetPosition(5) stores Encrypt("5"), and this call
                    // decrypts it back to "5" and returns 5.
                    return Convert.ToInt32( value);
                }

                return -1;
            }
        }

        string ISettings.GetDeviceId()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // Not stored: the id is read from the system on each call and returned as the
                // Guid's string form, 36 characters with hyphens.
                EasClientDeviceInformation device = new EasClientDeviceInformation();
                return device.Id.ToString();
            }
        }

        void ISettings.SetPosition(int index)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // The key must match GetPosition exactly; renaming either side would make the
                // getter fall back to -1.
                ApplicationData.Current.LocalSettings.Values["vtp position"] = Code.Misc.Encrypt(index.ToString());
            }
        }

        void ISettings.ResetSearchPositionTime(long time)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // Stores the given time under the key GetSearchPositionTime reads, so the next
                // read returns exactly this value.
                ApplicationData.Current.LocalSettings.Values["vtp searchpositiontime"] = Code.Misc.Encrypt(time.ToString());
            }
        }

        void ISettings.SetTimedStartTime(long time)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                ApplicationData.Current.LocalSettings.Values["vtp timedstarttime"] = Code.Misc.Encrypt(time.ToString());
            }
        }

        void ISettings.SetTimedStartPosition(int position)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                ApplicationData.Current.LocalSettings.Values["vtp timedstartposition"] = Code.Misc.Encrypt(position.ToString());
            }
        }

        void ISettings.SetEmergencyProxies(List<VtpSettings.Proxy> emergencyProxies)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // A null list is skipped, so the previously stored list stays; an empty list is
                // serialized and stored as empty.
                if(emergencyProxies != null)
                {
                 // Serialize
                 byte[] b = SerializeObject(emergencyProxies);
                 // Encrypt
                 byte[] data = Code.Misc.Encrypt(b);
                 // Store
                 ApplicationData.Current.LocalSettings.Values["vtp emergencyproxies"] = data;
                }
            }

        }

        void ISettings.SetProxies(List<VtpSettings.Proxy> proxies)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // Null leaves the stored proxies unchanged; GetProxies reverses these steps.
                if(proxies != null)
                {
                 // Serialize
                 byte[] b = SerializeObject(proxies);
                 // Encrypt
                 byte[] data = Code.Misc.Encrypt(b);
                 // Store
                 ApplicationData.Current.LocalSettings.Values["vtp proxies"] = data;
                }
            }
        }

        Dictionary<string, string> ISettings.GetOptions()
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // An absent key returns null; the bytes are decrypted and read back as the same
                // Dictionary<string, string> type that SetOptions serialized.
                if (ApplicationData.Current.LocalSettings.Values["vtp options"] != null)
                {
                    byte[] data = ApplicationData.Current.LocalSettings.Values["vtp options"] as byte[];
                    byte[] b = Code.Misc.Decrypt(data);
                    return DeserializeObject<Dictionary<string, string>>(b);
                }
                return null;
            }
        }

        void ISettings.SetOptions(Dictionary<string, string> dtOptions)
        {
            using (Cynotor.Ng.LogTrace.CLogTrace.FunctionEntry())
            {
                // Null leaves the stored options as they were; otherwise the whole dictionary
                // replaces the previous one.
                if(dtOptions != null)
                {
                 // Serialize
                 byte[] b = SerializeObject(dtOptions);
                 // Encrypt
                 byte[] data = Code.Misc.Encrypt(b);
                 // Store
                 ApplicationData.Current.LocalSettings.Values["vtp options"] = data;
                }
            }
        }
    }
}
