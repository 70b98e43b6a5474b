/*
 * Writes an XmlDocument to a file as UTF-8 text encrypted with Rijndael, and reads it back. Both
 * methods get their cipher from GetCipher, which applies the same static key and IV each time. A
 * file therefore loads only with the settings it was saved with.
 */
namespace Torlevel.Gozcu.Common
{
    using System.IO;
    using System.Xml;
    using System.Text;
    using System.Security.Cryptography;

    public class XmlCrypt
    {
        public XmlCrypt()
        {

        }

        static private byte[] key = Encoding.ASCII.GetBytes("KEY_PLACEHOLDER_0123456789ABCDEF");
        static private byte[] iv  = Encoding.ASCII.GetBytes("ABCDEFGHIJKLMNOPQRSTUWVXYZABCDEF");

        private static Rijndael GetCipher()
        {
            Rijndael rijndael = Rijndael.Create();
            // Rijndael allows a 256-bit block but AES does not, so this output is not AES. The key
            // and iv arrays must each be 32 bytes to match these sizes.
            rijndael.BlockSize = 256;
            rijndael.KeySize = 256;
            rijndael.Key = key;
            rijndael.IV  = iv;
            rijndael.Padding=PaddingMode.PKCS7;
            return rijndael;
        }

        public static void SaveEncryptedXmlFile(XmlDocument document, string filePathName)
        {
            FileStream streamFile=null;
            try
            {
                 // FileMode.Create truncates an existing file, so a write that fails midway leaves
                 // a partial file behind.
                 streamFile = new FileStream(filePathName,FileMode.Create,FileAccess.Write);
                Rijndael rijndael = GetCipher();
                CryptoStream cryptoStream=new CryptoStream(streamFile,rijndael.CreateEncryptor(),CryptoStreamMode.Write);
                StreamWriter sw=new StreamWriter(cryptoStream,Encoding.UTF8);
                document.Save(sw);
                sw.Flush();
                // Flushing the writer first hands all the text to the crypto stream.
                // FlushFinalBlock then pads and writes the last block, which would otherwise be
                // lost.
                cryptoStream.FlushFinalBlock();
                cryptoStream.Close();
                streamFile.Close();
            }
            catch
            {
                if(streamFile!=null)
                {
                    streamFile.Close();
                }
                throw;
            }
        }

        public static XmlDocument LoadEncryptedXmlFile(string filePathName)
        {
            FileStream streamFile=null;
            try
            {
                streamFile=new FileStream(filePathName,FileMode.Open,FileAccess.Read);
                Rijndael rijndael = GetCipher();
                CryptoStream cryptoStream=new CryptoStream(streamFile,rijndael.CreateDecryptor(),CryptoStreamMode.Read);
                StreamReader sr=new StreamReader(cryptoStream,Encoding.UTF8);
                XmlDocument document=new XmlDocument();
                document.XmlResolver=null;
                // A wrong key, a damaged file or non-XML content throws during reading or parsing.
                // The catch closes the file before rethrowing.
                document.LoadXml(sr.ReadToEnd());
                cryptoStream.Close();
                streamFile.Close();
                return document;

            }
            catch
            {
                if(streamFile!=null)
                {
                    streamFile.Close();
                }
                throw;
            }
        }
    }


}
