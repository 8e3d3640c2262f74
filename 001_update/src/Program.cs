/*
 * Reads an encrypted JSON list of planned device updates for the customer code given on the
 * command line. It sends one signed PUT per entry to a REST API to link a firmware to a device,
 * and keeps only the failed entries for the next run. Main copies each entry's keys into shared
 * static fields and then calls MD5put, which fills contentMd5, zeit and signatur from those fields
 * before the request headers read them. All outcomes are appended to a log beside the executable.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using System.Net;

namespace update
{
    class Program
    {
        /// <summary>
        /// One planned update as stored in the file; property names must match the JSON keys, since
        /// the default options are case-sensitive, and failed entries are written back in this same
        /// shape.
        /// </summary>
        public class UpdateEintrag
        {
            public string KundenAnlage { get; set; }
            public string ApiKey { get; set; }
            public string SecretKey { get; set; }
            public string Name { get; set; }
            public string Firmware { get; set; }
            public string Telefon { get; set; }
            public string Typ { get; set; }
            public string Mac { get; set; }
        }
        /// <summary>
        /// Request paths in URLerweiterung begin with a slash and are appended directly to this
        /// base.
        /// </summary>
        public static string url = System.Configuration.ConfigurationManager.AppSettings["url"] ?? "https://portal-api.nfon.net:8090"; 
        /// <summary>
        /// Sent as Content-Type and also part of the signed string, so both always carry the same
        /// value.
        /// </summary>
        public static string contenttype = "application/Json";
        /// <summary>
        /// Per-entry state shared by Main and MD5put: Main sets the keys and URLerweiterung, and
        /// MD5put sets contentMd5, zeit and signatur.
        /// </summary>
        public static string contentMd5 = "";
        public static string ApiKey = "";   
        public static string SecretKey = "";   
        public static string Anlage = "";
        public static string methodeget = "GET";
        public static string methodeput = "PUT";
        public static string methodepost = "POST";
        public static string zeit = "";
        public static string URLerweiterung = "";
        public static string signatur = "";
        public static string Kundenanlage = "";

        private static readonly string encryptionKey = "<ENCRYPTION_KEY>";
        /// <summary>
        /// Hashes the body to 32 lowercase hex characters (16 bytes, "x2" each) and takes the
        /// current UTC time. It then HMAC-SHA1-signs method, MD5, content type, date and path,
        /// joined by newlines, with SecretKey; the 20-byte result becomes a 28-character Base64
        /// signatur. The headers must reuse these exact zeit and contentMd5 values, and the method
        /// signed is always PUT.
        /// </summary>
        public static void MD5put(string hashstring)
        {
            MD5 md5 = new MD5CryptoServiceProvider();
            byte[] buffer = Encoding.Default.GetBytes(hashstring);
            byte[] hash = md5.ComputeHash(buffer);
            StringBuilder sb = new StringBuilder();
            for (int i = 0; i < hash.Length; i++)
            {
                sb.Append(hash[i].ToString("x2"));
            }
            contentMd5 = sb.ToString();
            // The "r" format gives RFC 1123 text ending in GMT, so the time is converted to UTC
            // first.
            zeit = string.Format("{0:r}", DateTime.Now.ToUniversalTime());


            byte[] secretkey = Encoding.Default.GetBytes(SecretKey);

            string data = methodeput + "\n" + contentMd5 + "\n" + contenttype + "\n" + zeit + "\n" + URLerweiterung;

            HMACSHA1 hmac = new HMACSHA1(secretkey);
            byte[] dataBytes = Encoding.Default.GetBytes(data);
            byte[] result = hmac.ComputeHash(dataBytes);
            signatur = Convert.ToBase64String(result);

        }
        /// <summary>
        /// AES with the UTF-8 bytes of encryptionKey and a fixed 16-byte IV, Base64 output; Decrypt
        /// uses identical settings, so a rewritten file is readable on the next run.
        /// </summary>
        private static string Encrypt(string plainText)
        {
            byte[] plainBytes = Encoding.UTF8.GetBytes(plainText);

            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(encryptionKey);
                aes.IV = new byte[16];

                return Convert.ToBase64String(aes.CreateEncryptor().TransformFinalBlock(plainBytes, 0, plainBytes.Length));
            }
        }
        /// <summary>
        /// Closing the CryptoStream flushes the final padded block into ms before ToArray; bad text
        /// or a mismatched key throws, and Main's outer catch then leaves the file unchanged.
        /// </summary>
        private static string Decrypt(string encryptedText)
        {
            byte[] cipherBytes = Convert.FromBase64String(encryptedText);

            using (Aes aes = Aes.Create())
            {
                aes.Key = Encoding.UTF8.GetBytes(encryptionKey);
                aes.IV = new byte[16];

                using (MemoryStream ms = new MemoryStream())
                {
                    using (CryptoStream cs = new CryptoStream(ms, aes.CreateDecryptor(), CryptoStreamMode.Write))
                    {
                        cs.Write(cipherBytes, 0, cipherBytes.Length);
                        cs.Close();
                    }
                    return Encoding.UTF8.GetString(ms.ToArray());
                }
            }
        }
        static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                Log("Kein Kundenkürzel als Argument übergeben.");
                return;
            }

            // For example " abc " becomes "ABC", so ABC_update_geplant.json is looked up in the
            // program folder.
            string kundenKürzel = args[0].Trim().ToUpper(); // Umwandlung in Großbuchstaben für alle Dateien
            string expectedFileName = kundenKürzel + "_update_geplant.json";
            // The pattern has no wildcard, so FirstOrDefault yields that file or null.
            string filePath = Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, expectedFileName).FirstOrDefault();

            if (filePath == null)
            {
                Log("Keine Datei für Kundenanlage " + kundenKürzel + " gefunden.");
                return;
            }

            Log("Verarbeite Datei: " + Path.GetFileName(filePath));

            try
            {
                string encryptedJson = File.ReadAllText(filePath);
                string json = Decrypt(encryptedJson);
                // If the JSON is null, updateListe is null and the foreach throws into the outer
                // catch, leaving the file as it is.
                var updateListe = JsonSerializer.Deserialize<List<UpdateEintrag>>(json);
                var fehlgeschlagen = new List<UpdateEintrag>();

                foreach (var eintrag in updateListe)
                {
                    try
                    {
                        // These must be set before MD5put, which reads SecretKey and
                        // URLerweiterung.
                        Kundenanlage = eintrag.KundenAnlage;
                        ApiKey = eintrag.ApiKey;
                        SecretKey = eintrag.SecretKey;

                        // Spaces in the firmware become %20, e.g. "v 1.2" becomes "v%201.2"; this
                        // exact string is hashed, and Trim later leaves it unchanged because it
                        // starts with { and ends with }.
                        string body = "{\"links\": [{\"rel\": \"firmware\",\"href\": \"/api/customers/" + Kundenanlage + "/device-types/" + eintrag.Typ + "/firmwares/" + eintrag.Firmware.Replace(" ", "%20") + "\"}]}";
                        // The lowercased MAC, e.g. "00AB" to "00ab", is both the request path and
                        // the last line of the signed string.
                        URLerweiterung = "/api/customers/" + Kundenanlage + "/devices/" + eintrag.Mac.ToLower() + "/" + eintrag.Telefon;

                        MD5put(body);

                        HttpWebRequest request = WebRequest.CreateHttp(url + URLerweiterung);
                        request.Method = methodeput;
                        request.ContentType = contenttype;
                        request.Host = url.Substring(8);
                        request.Accept = "*/*";
                        request.Headers.Add("x-nfon-date: " + zeit);
                        request.ContentLength = body.Length;
                        request.Headers.Add("Content-MD5", contentMd5);

                        request.Headers.Add("Authorization", "NFON-API " + ApiKey + ":" + signatur);
                        request.SendChunked = true;
                        using (StreamWriter stOut = new StreamWriter(request.GetRequestStream()))
                        {
                            stOut.Write(body.Trim());
                        }
                        // GetResponse throws on an error status, so that entry goes to the catch.
                        request.GetResponse().Close();

                        Log("Gerät " + eintrag.Name + " erfolgreich aktualisiert.");
                    }
                    catch (Exception ex)
                    {
                        // The entry is kept for rewriting and the loop continues with the next
                        // one.
                        Log("Fehler bei " + eintrag.Name + ": " + ex.Message + " ");
                        fehlgeschlagen.Add(eintrag);
                    }
                }

                // Fehlgeschlagene Einträge bleiben für den nächsten Lauf in der Datei.
                if (fehlgeschlagen.Count == 0)
                    File.Delete(filePath);
                else
                    File.WriteAllText(filePath, Encrypt(JsonSerializer.Serialize(fehlgeschlagen)));
            }
            catch (Exception ex)
            {
                Log("Fehler beim Verarbeiten der Datei " + Path.GetFileName(filePath) + ": " + ex.Message);
            }
        }


        /// <summary>
        /// Appends one line with a local timestamp to update_log.txt, creating the file when
        /// absent.
        /// </summary>
        static void Log(string text)
        {
            string logPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "update_log.txt");
            File.AppendAllText(logPath, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + " - " + text + Environment.NewLine);
        }
    }
}
