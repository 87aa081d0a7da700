/*
 * Turns objects into XML strings or files, or into binary data in files or the current user's
 * registry, and reads XML files and registry values back. Every public method catches all
 * exceptions and reports failure as an empty string, false or null instead of throwing. The
 * registry methods share one root built from the running application's product name. Values
 * written by SerializeToRegistry are read back by RegistryToSerialize using the same sub-key and
 * value name.
 */
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using System.Text;

namespace WLSDManagerLib.Equipment.Xml
{
    public class Serializer
    {
        public string SerializeToString<T>(T data)
        {
            try
            {
                // The UTF-8 writer makes the XML declaration say utf-8. A plain StringWriter
                // reports UTF-16, which would then appear in the declaration.
                using (var strWriter = new StringWriterUTF8())
                {
                    using (var xmlWriter = new XmlTextWriter(strWriter))
                    {
                        var ser = new XmlSerializer(typeof(T));
                        ser.Serialize(xmlWriter, data);
                        xmlWriter.WriteEndDocument();

                        return strWriter.ToString();
                    }
                }
            }
            catch
            {
                return string.Empty;
            }
        }

        public string SerializeToStringWithoutXmlNS<T>(T data)
        {
            try
            {
                using (var strWriter = new StringWriterUTF8())
                {
                    using (var xmlWriter = new XmlTextWriter(strWriter))
                    {
                        var xns = new XmlSerializerNamespaces();
                        // Mapping the empty prefix to the empty namespace stops XmlSerializer from
                        // adding its default xmlns:xsi and xmlns:xsd declarations to the root
                        // element.
                        xns.Add("", "");

                        var ser = new XmlSerializer(typeof(T));
                        ser.Serialize(xmlWriter, data, xns);
                        xmlWriter.WriteEndDocument();

                        return strWriter.ToString();
                    }
                }
            }
            catch
            {
                return string.Empty;
            }
        }
        
        /// <summary>
        /// Exists only to change the Encoding it reports; the text is still held as a .NET string.
        /// </summary>
        class StringWriterUTF8 : StringWriter
        {
            public override Encoding Encoding
            {
                get { return Encoding.UTF8; }
            }
        }

        public bool SerializeToXmlFile<T>(T data, string filePath)
        {
            try
            {
                // The file is created or overwritten as soon as the writer opens. A false result
                // from a later serialization error can therefore leave a partial file.
                using (var xmlWriter = new XmlTextWriter(filePath, System.Text.Encoding.UTF8))
                {
                    try
                    {
                        xmlWriter.Formatting = Formatting.Indented;

                        var ser = new XmlSerializer(typeof(T));
                        ser.Serialize(xmlWriter, data);
                        xmlWriter.WriteEndDocument();
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                    finally
                    {
                        xmlWriter.Close();
                    }
                }
            }
            catch
            {
                return false;
            }
            finally
            {
            }
        }

        /// <summary>
        /// Returns null when the file cannot be opened, its XML does not match T, or the result is
        /// not a T.
        /// </summary>
        public T XmlFileToSerialize<T>(string filePath) where T : class
        {
            try
            {
                T outObject = default(T);
                using (var strReader = new FileStream(filePath, FileMode.Open, FileAccess.Read))
                {
                    try
                    {
                        var ser = new XmlSerializer(typeof(T));
                        outObject = ser.Deserialize(strReader) as T;
                    }
                    catch
                    {
                        outObject = null;
                    }
                    finally
                    {
                        strReader.Close();
                    }
                }
                return outObject;
            }
            catch
            {
                return null;
            }
        }

        public bool SerializeToBinaryFile<T>(T data, string filePath)
        {
            try
            {
                // FileMode.Create overwrites an existing file. T must be marked serializable for
                // BinaryFormatter, otherwise the result is false.
                using (var strWriter = new FileStream(filePath, FileMode.Create))
                {
                    try
                    {
                        var serializer = new BinaryFormatter();
                        serializer.Serialize(strWriter, data);
                        return true;
                    }
                    catch
                    {
                        return false;
                    }
                    finally
                    {
                        strWriter.Close();
                    }
                }
            }
            catch
            {
                return false;
            }
        }

        public bool SerializeToRegistry<T>(T data, string regSubKey, string keyName)
        {
            try
            {
                using (var stream = new MemoryStream())
                {
                    var serializer = new BinaryFormatter();
                    serializer.Serialize(stream, data);

                    // CreateSubKey opens the key under HKEY_CURRENT_USER\Software\<product name>\,
                    // or creates it if missing. The bytes are stored as a binary value named
                    // keyName.
                    var reg = GetSettingRegistry(regSubKey);
                    reg.SetValue(keyName, stream.ToArray());

                    stream.Close();
                    reg.Close();

                    return true;
                }
            }
            catch
            {
                return false;
            }
            finally
            {
            }
        }

        public object RegistryToSerialize(string regLocalSubKey, string keyName)
        {
            try
            {
                object retData = new object();

                var serializer = new BinaryFormatter();

                // The key is opened read-only. A missing key or value makes OpenSubKey or GetValue
                // return null, which fails below and yields null.
                var regKey = Registry.CurrentUser.OpenSubKey(GetRegistryApplicationSubKey() + regLocalSubKey, false);
                byte[] regByte = (byte[])regKey.GetValue(keyName);

                var stream = new MemoryStream(regByte, false);
                // The caller gets an untyped object and must cast it to the type that was stored.
                retData = serializer.Deserialize(stream);

                stream.Close();
                regKey.Close();

                return retData;
            }
            catch
            {
                return null;
            }
            finally
            {
            }
        }

        public void ClearRegistryKey(string regSubKey, string keyName)
        {
            try
            {

                // CreateSubKey creates the sub-key if it is missing. DeleteValue throws when the
                // value does not exist, and the empty catch ignores that.
                var reg = GetSettingRegistry(regSubKey);
                reg.DeleteValue(keyName);
                reg.Close();
            }
            catch
            {
            }
        }

        private static RegistryKey GetSettingRegistry(string regSubKey)
        {
            return Registry.CurrentUser.CreateSubKey(GetRegistryApplicationSubKey() + regSubKey);
        }

        private static string GetRegistryApplicationSubKey()
        {
            // regSubKey is appended after the trailing backslash, so it needs no leading
            // separator.
            return @"Software\" + System.Windows.Forms.Application.ProductName + @"\";
        }
    }
}
