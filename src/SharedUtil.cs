/*
 * Gathers static helpers shared across the program. They turn names into LUA identifiers, map
 * control event kinds to control types, write exception dumps as JSON under a settings folder in
 * the user's documents, and list the local IPv4 addresses. LoadAndSave chains GetSettingsFolder,
 * GetDumpsFolder and DumpException, and each step returns null on failure instead of throwing. The
 * Networking helpers read the live adapter list on each call and consider only adapters that are
 * up.
 */
using System;
using System.Collections.Generic;
using System.Text;

using System.IO;
using System.Net;
using System.Net.NetworkInformation;
using System.Text.RegularExpressions;
using System.Diagnostics;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace QuaraRix.Shared
{
    public class SharedUtil
    {
        public static string GetLUAFunctionName(string functionName)
        {
            // Clean up the string to be a valid identifier
            return Regex.Replace(functionName.Replace(" ", ""), @"[^a-zA-Z0-9]", "");
        }

        public static ControlType EventControlType(ControlEventType type)
        {
            // Both button events map to Button, and any value without a case maps to None.
            switch (type)
            {
                case ControlEventType.ButtonPressed:
                    return ControlType.Button;
                case ControlEventType.ButtonReleased:
                    return ControlType.Button;
                case ControlEventType.FaderMoved:
                    return ControlType.Fader;
                case ControlEventType.EncoderMoved:
                    return ControlType.Encoder;
                case ControlEventType.AxisMoved:
                    return ControlType.Axis;
                case ControlEventType.SelectorChanged:
                    return ControlType.Selector;
                case ControlEventType.PoseUpdate:
                    return ControlType.Pose;

                case ControlEventType.Signal:
                    return ControlType.Signal;

                case ControlEventType.TimecodeSync:
                    return ControlType.TimecodeSync;
                case ControlEventType.DMXSync:
                    return ControlType.DMXSync;
                case ControlEventType.MIDIData:
                    return ControlType.MIDIData;

                default:
                    return ControlType.None;
            }
        }


        public class LoadAndSave
        {
            /// <summary>
            /// Creates a "QuaraRix" folder under the user's documents folder when it is missing.
            /// Returns null instead of throwing when the path cannot be read or created.
            /// </summary>
            public static string GetSettingsFolder()
            {
                try
                {
                    string localFolder = Path.Combine(System.Environment.GetFolderPath(Environment.SpecialFolder.Personal), "QuaraRix");
                    if (!System.IO.Directory.Exists(localFolder))
                    {
                        System.IO.Directory.CreateDirectory(localFolder);
                    }

                    return localFolder;
                }
                catch { }

                return null;
            }

            public static string GetDumpsFolder()
            {
                try
                {
                    // When GetSettingsFolder returns null, Path.Combine throws
                    // ArgumentNullException, which the catch turns into a null result.
                    string dumpsFolder = Path.Combine(GetSettingsFolder(), "dumps");
                    if (!System.IO.Directory.Exists(dumpsFolder))
                    {
                        System.IO.Directory.CreateDirectory(dumpsFolder);
                    }

                    return dumpsFolder;
                }
                catch { }

                return null;
            }

            public static string DumpException(Exception ex, string logTagID = null)
            {
                try
                {
                    // A null dumps folder ends the call with null before any file is touched.
                    var dumpsFolder = GetDumpsFolder();
                    if (dumpsFolder == null) return null;

                    // The file is named after the current local time to the second. Two dumps in
                    // the same second share a name, and File.Create overwrites the first.
                    var fileName = string.Format("{0:yyyy-MM-dd_HH-mm-ss}", DateTime.Now) + ".showcdump";
                    if (string.IsNullOrEmpty(fileName)) return null;

                    fileName = Path.Combine(dumpsFolder, fileName);
                    // The JSON root holds the product version under version and the exception tree
                    // from GetExceptionJObject under error.
                    var jsonData = JsonConvert.SerializeObject(new JObject() { ["version"] = System.Windows.Forms.Application.ProductVersion, ["error"] = GetExceptionJObject(ex) }, Formatting.Indented);

                    using (FileStream fs = File.Create(fileName))
                    {
                        Byte[] jsonDataBytes = System.Text.Encoding.UTF8.GetBytes(jsonData);
                        fs.Write(jsonDataBytes, 0, jsonDataBytes.Length);
                        fs.Close();
                    }

                    if (fileName != null)
                    {
                        SCLogger.Log(LogLevel.Error, logTagID, "Exception dumped: " + fileName);
                    }
                    else
                    {
                        SCLogger.Log(LogLevel.Error, logTagID, "Could not dump exception to file.");
                    }
                    // Returns the full path of the written file, or null if any step above fails.
                    return fileName;
                }
                catch
                {
                    return null;
                }
            }

            /// <summary>
            /// Recursive, with inner exceptions nested under "InnerException". Each frame becomes
            /// "Namespace.Type.Method : line,col", where line and column are 0 when no symbol file
            /// is available. Data keys and values are stored as their ToString text, a null value as null.
            /// </summary>
            private static JObject GetExceptionJObject(Exception e)
            {
                // Type holds the exception's full type name from GetType().ToString().
                JObject res = new JObject();

                res["Type"] = e.GetType().ToString();
                res["Message"] = e.Message;

                JArray stackTrace = new JArray();
                foreach (StackFrame stack in new StackTrace(e, true).GetFrames())
                {
                    var method = stack.GetMethod().DeclaringType.FullName + '.' + stack.GetMethod().Name;
                    int line = stack.GetFileLineNumber();
                    int col = stack.GetFileColumnNumber();
                    stackTrace.Add(method + " : " + line + "," + col);
                }

                res["Source"] = e.Source;
                res["StackTrace"] = stackTrace;

                // The Data object is added only when the exception carries entries.
                if (e.Data.Count > 0)
                {
                    JObject dataJson = new JObject();
                    foreach (var key in e.Data.Keys)
                    {
                        // Data allows any key object, so the key's ToString text becomes the JSON
                        // property name.
                        dataJson.Add(key.ToString(), e.Data[key]?.ToString());
                    }
                    res["Data"] = dataJson;
                }

                if (e.InnerException != null)
                {
                    // The nesting follows the InnerException chain. For an AggregateException,
                    // only the first inner exception is included.
                    res["InnerException"] = GetExceptionJObject(e.InnerException);
                }

                return res;
            }
        }

        public class Networking
        {
            /// <summary>
            /// True only for text that IPAddress.TryParse accepts and that parses to an IPv4
            /// address. IPv6 text returns false.
            /// </summary>
            public static Boolean IsValidIPv4(String input)
            {
                IPAddress addr;
                if (IPAddress.TryParse(input, out addr))
                {
                    return addr.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork;
                }
                return false;
            }

            /// <summary>
            /// Returns each IPv4 unicast address of every adapter that is up, as dotted text, or an
            /// empty list when none qualify.
            /// </summary>
            public static List<string> GetAllComputerIPAddresses()
            {
                List<string> res = new List<string>();

                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

                foreach (NetworkInterface adapter in adapters)
                {
                    // Adapters that are down or in any other state are skipped.
                    if (adapter.OperationalStatus == OperationalStatus.Up)
                    {
                        IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
                        UnicastIPAddressInformationCollection uniCast = adapterProperties.UnicastAddresses;

                        foreach (UnicastIPAddressInformation uni in uniCast)
                        {
                            // IPv6 addresses on the same adapter are left out.
                            if (uni.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                res.Add(uni.Address.ToString());
                            }
                        }
                    }
                }

                return res;
            }

            /// <summary>
            /// Compares the input with each address's ToString text, so only the exact canonical
            /// dotted form matches. Text with leading zeros in an octet returns null.
            /// </summary>
            public static IPAddress FindIPAddress(string ipAddress)
            {
                NetworkInterface[] adapters = NetworkInterface.GetAllNetworkInterfaces();

                foreach (NetworkInterface adapter in adapters)
                {
                    if (adapter.OperationalStatus == OperationalStatus.Up)
                    {
                        IPInterfaceProperties adapterProperties = adapter.GetIPProperties();
                        UnicastIPAddressInformationCollection uniCast = adapterProperties.UnicastAddresses;

                        foreach (UnicastIPAddressInformation uni in uniCast)
                        {
                            if (uni.Address.AddressFamily == System.Net.Sockets.AddressFamily.InterNetwork)
                            {
                                if (uni.Address.ToString() == ipAddress)
                                {
                                    return uni.Address;
                                }
                            }
                        }
                    }
                }

                // Null when no adapter that is up has that IPv4 address.
                return null;
            }
        }
    }
}
