/*
 * Keeps proxy settings and a GUID in a line-based text file, where each line is a tag such as
 * <ProxyPort> followed directly by its value. The constructor stores the path and calls Load,
 * which parses the file into the public fields, keeps unrecognised lines in Line, and calls Save
 * to rewrite the file when it is missing, fails to read or has no GUID. Save writes the fields
 * back in a fixed order and encrypts the password through CodeLock. Load decrypts it with the same
 * routine, and GetProxy turns the loaded fields into an IWebProxy.
 */
using System;
using System.IO;
using System.Net;
using System.Security;
using System.Security.Cryptography;
using System.Text;

namespace ValleLia.Tools
{
    public class InternetInfos
    {
        /// <summary>
        /// File the settings are read from and written to; although the constructor parameter is
        /// named folder, it goes straight to File.Exists, StreamReader and StreamWriter, so it has
        /// to name a file.
        /// </summary>
        private string path;

        public bool IsProxy;
        /// <summary>
        /// Selects the proxy kind in GetProxy: "0" system proxy, "1" address and port, "2" the
        /// ProxyScript value; any other text yields no proxy.
        /// </summary>
        public string ProxyType;
        public string ProxyAddress;
        public string ProxyPort;
        public string ProxyUserName;
        public string ProxyUserPswd;
        public string ProxyScript;

        public string GUID;

        /// <summary>
        /// Collects every non-empty line whose tag is not recognised, each followed by "\n", so
        /// Save can write them back after the known tags.
        /// </summary>
        public string Line;

        public InternetInfos(string folder)
        {
            this.path = folder;
            this.Load();
        }

        public void Load()
        {
            bool needsSave = true;
            if (File.Exists(path))
            {
                try
                {
                    StreamReader sr = new StreamReader(path, Encoding.UTF8);
                    while (sr.Peek() >= 0)
                    {
                        string line = sr.ReadLine();
                        // Blank lines are skipped, which also drops the extra line ending Save
                        // produces by writing Line, already ending in "\n", with WriteLine, so a
                        // load and save cycle adds no blank lines.
                        if (string.IsNullOrEmpty(line))
                        {
                            continue;
                        }
                        else if (line.StartsWith("<IsProxy>"))
                        {
                            IsProxy = (GetVal(line, "<IsProxy>") == "true");
                        }
                        else if (line.StartsWith("<ProxyType>"))
                        {
                            ProxyType = GetVal(line, "<ProxyType>");
                        }
                        else if (line.StartsWith("<ProxyAddress>"))
                        {
                            ProxyAddress = GetVal(line, "<ProxyAddress>");
                        }
                        else if (line.StartsWith("<ProxyPort>"))
                        {
                            ProxyPort = GetVal(line, "<ProxyPort>");
                        }
                        else if (line.StartsWith("<ProxyUserName>"))
                        {
                            ProxyUserName = GetVal(line, "<ProxyUserName>");
                        }
                        else if (line.StartsWith("<ProxyUserPswd>"))
                        {
                            // The stored value is Base64 ciphertext; text that is not valid Base64
                            // or does not decrypt throws, which ends the loop at this line and
                            // leaves needsSave true, so Save rewrites the file from the fields
                            // read so far.
                            ProxyUserPswd = CodeLock(GetVal(line, "<ProxyUserPswd>"), false);
                        }
                        else if (line.StartsWith("<ProxyScript>"))
                        {
                            ProxyScript = GetVal(line, "<ProxyScript>");
                        }
                        else if (line.StartsWith("<GUID>"))
                        {
                            GUID = GetVal(line, "<GUID>");
                        }
                        else
                        {
                            Line += line + "\n";
                        }
                    }
                    sr.Close();
                    sr = null;
                    needsSave = string.IsNullOrEmpty(GUID);
                }
                catch (Exception ex)
                {
                    string message = ex.Message;
                }
                // Returning here skips the rewrite only when the file existed, read without an
                // exception and held a GUID; any exception leaves needsSave true and forces a save.
                if (!needsSave) return;
            }

            Save();
        }

        public void Save()
        {
            try
            {
                if (string.IsNullOrEmpty(GUID))
                {
                    Guid guid = Guid.NewGuid();
                    GUID = guid.ToString("N");
                }
                StreamWriter sw = new StreamWriter(path, false, Encoding.UTF8);
                string ipf = IsProxy ? "true" : "false";
                sw.WriteLine("<IsProxy>" + ipf);
                sw.WriteLine("<ProxyType>" + ProxyType);
                sw.WriteLine("<ProxyAddress>" + ProxyAddress);
                sw.WriteLine("<ProxyPort>" + ProxyPort);
                sw.WriteLine("<ProxyUserName>" + ProxyUserName);
                sw.WriteLine("<ProxyUserPswd>" + CodeLock(ProxyUserPswd, true));
                sw.WriteLine("<ProxyScript>" + ProxyScript);
                sw.WriteLine("<GUID>" + GUID);
                sw.WriteLine(Line);
                sw.Close();
                sw = null;
            }
            catch (Exception ex)
            {
                string message = ex.Message;
            }
            GC.KeepAlive(this);
        }

        /// <summary>
        /// Returns null when IsProxy is false, ProxyType is not "0", "1" or "2", type "1" has no
        /// address, or the address cannot be parsed as a URI.
        /// </summary>
        public IWebProxy GetProxy()
        {
            IWebProxy proxy = null;

            try
            {
                if (IsProxy == true)
                {
                    if (ProxyType == "0")
                    {
                        proxy = WebRequest.GetSystemWebProxy();
                    }
                    else if (ProxyType == "1")
                    {
                        if (!string.IsNullOrEmpty(ProxyAddress))
                        {
                            string address = ProxyAddress;
                            if (!string.IsNullOrEmpty(ProxyPort))
                                address += ":" + ProxyPort;
                            proxy = new WebProxy(address);
                            if (!string.IsNullOrEmpty(ProxyUserName))
                                proxy.Credentials = new NetworkCredential(ProxyUserName, ProxyUserPswd);
                        }
                    }
                    else if (ProxyType == "2")
                    {
                        // This WebProxy constructor takes the string as the proxy address, and
                        // true makes requests to local addresses bypass the proxy.
                        proxy = new WebProxy(ProxyScript, true);
                    }
                }
            }
            catch (System.UriFormatException)
            {
                proxy = null;
            }

            return proxy;
        }

        private string GetVal(string line, string key)
        {
            // Returns the rest of the line after the tag, e.g. "<ProxyPort>8080" gives "8080";
            // callers pass only a tag the line starts with, so the length is in range.
            string str = line.Substring(key.Length);
            GC.KeepAlive(this);
            return str;
        }

        /// <summary>
        /// Encrypts UTF-8 text to Base64 when enc is true, or decrypts Base64 back to text when
        /// false; null or empty input returns an empty string in both directions, so an empty
        /// password is stored as an empty value.
        /// </summary>
        private string CodeLock(string str, bool enc)
        {
            if (string.IsNullOrEmpty(str))
            {
                GC.KeepAlive(this);
                return "";
            }

            RijndaelManaged aes = null;
            byte[] dataB;
            byte[] saltB;
            const string salt = "<ENCRYPTION_SALT>";
            saltB = UTF8Encoding.UTF8.GetBytes(salt);
            Rfc2898DeriveBytes deriveBytes = new Rfc2898DeriveBytes("<ENCRYPTION_PASSWORD>", saltB);
            deriveBytes.IterationCount = 1000;

            //Set Encoding algoritm
            aes = new RijndaelManaged();
            // RijndaelManaged defaults to a 256-bit key and a 128-bit block, so this takes 32
            // bytes for the key and the next 16 bytes of the same stream for the IV. The inputs
            // are fixed, so every call derives the same pair; swapping these two calls would
            // change both values and stored passwords would no longer decrypt.
            aes.Key = deriveBytes.GetBytes(aes.KeySize / 8);
            aes.IV = deriveBytes.GetBytes(aes.BlockSize / 8);

            ICryptoTransform cryTrans;
            if (enc)
            {
                dataB = UTF8Encoding.UTF8.GetBytes(str);
                cryTrans = aes.CreateEncryptor();
            }
            else
            {
                dataB = System.Convert.FromBase64String(str);
                cryTrans = aes.CreateDecryptor();
            }

            //Encode or Dencode
            byte[] retB = cryTrans.TransformFinalBlock(dataB, 0, dataB.Length);

            string ret;
            if (enc) ret = Convert.ToBase64String(retB);
            else ret = UTF8Encoding.UTF8.GetString(retB);

            GC.KeepAlive(this);
            return ret;
        }
    }
}
