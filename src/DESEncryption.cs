/*
 * Encrypts and decrypts with DES, using one key and IV held in static fields. StringEncrypt writes
 * the text and a line break through an encrypting CryptoStream and returns Base64, and
 * StringDecrypt reverses this. XmlSaveEncrypt serializes an XmlDocument to memory and writes the
 * encrypted bytes over a file, and XmlLoadDecrypt reads the file, decrypts it in memory and parses
 * the result.
 */
using System;
using System.Linq;
using System.Text;
using System.Security.Cryptography;
using System.IO;
using System.Xml;

public class DESEncryption
{
    /// <summary>
    /// The key and IV are each eight ASCII characters, which gives the eight bytes DES needs for
    /// each; any other byte length makes CreateEncryptor and CreateDecryptor throw.
    /// </summary>
    static string strKey = "CHANGEME";
    static string strIV = "12800766";

    //文本文檔DES解密
    public static string StringDecrypt(string strSource)
    {
        MemoryStream MS = new MemoryStream(Convert.FromBase64String(strSource));
        DESCryptoServiceProvider DSCSP = new DESCryptoServiceProvider();
        CryptoStream CS = new CryptoStream(MS, DSCSP.CreateDecryptor(Encoding.Default.GetBytes(strKey), Encoding.Default.GetBytes(strIV)), CryptoStreamMode.Read);
        StreamReader SR = new StreamReader(CS);

        // The whole text is read, less the one line break that StringEncrypt's WriteLine added.
        string strPass = SR.ReadToEnd();
        strPass = strPass.Substring(0, strPass.Length - (strPass.EndsWith("\r\n") ? 2 : strPass.EndsWith("\n") ? 1 : 0));

        SR.Close();
        CS.Close();
        MS.Close();

        return strPass;
    }

    //文本文檔DES加密
    public static string StringEncrypt(string strSource)
    {
        MemoryStream MS = new MemoryStream();
        DESCryptoServiceProvider DSCSP = new DESCryptoServiceProvider();
        CryptoStream CS = new CryptoStream(MS, DSCSP.CreateEncryptor(Encoding.Default.GetBytes(strKey), Encoding.Default.GetBytes(strIV)), CryptoStreamMode.Write);
        StreamWriter SW = new StreamWriter(CS);

        // WriteLine appends Environment.NewLine before encryption, so on Windows "abc" is
        // encrypted as the five bytes of "abc\r\n", and StringDecrypt strips that ending.
        SW.WriteLine(strSource);
        SW.Close();
        CS.Close();

        // ToArray is read after CS.Close because closing the CryptoStream writes the final padded
        // block, and ToArray still works on a closed MemoryStream.
        byte[] res = MS.ToArray();
        MS.Close();

        return Convert.ToBase64String(res);
    }

    //Xml文檔DES解密
    public static XmlDocument XmlLoadDecrypt(string filePath)
    {
        XmlDocument xmlDoc = new XmlDocument();
        FileStream fs = new FileStream(filePath, FileMode.Open, FileAccess.Read);
        byte[] buffer = new byte[fs.Length];
        fs.Read(buffer, 0, buffer.Length);
        fs.Close();

        MemoryStream fileSM = new MemoryStream();
        DESCryptoServiceProvider objDecrypt = new DESCryptoServiceProvider();
        CryptoStream decryptStream = new CryptoStream(fileSM, objDecrypt.CreateDecryptor(Encoding.UTF8.GetBytes(strKey), Encoding.UTF8.GetBytes(strIV)), CryptoStreamMode.Write);
        decryptStream.Write(buffer, 0, buffer.Length);
        // FlushFinalBlock decrypts the last block and removes its padding, so fileSM holds the
        // whole plaintext before Load parses it.
        decryptStream.FlushFinalBlock();
        xmlDoc.Load(new MemoryStream(fileSM.ToArray()));

        return xmlDoc;
    }

    //XMl文檔DES加密
    public static void XmlSaveEncrypt(XmlDocument xmlDoc, string filePath)
    {
        //判斷檔案路徑是否存在
        string dirPath = Path.GetDirectoryName(filePath);
        if (!string.IsNullOrEmpty(dirPath) && !Directory.Exists(dirPath))
        {
            Directory.CreateDirectory(dirPath);
        }
        //判斷檔案是否存在
        if (!File.Exists(filePath))
        {
            File.Create(filePath).Close();
        }
        //打開文件
        FileStream objFileStream = new FileStream(filePath, FileMode.Truncate);
        //使用臨時MemoryStream保存XML
        MemoryStream objTmpStream = new MemoryStream();
        xmlDoc.Save(objTmpStream);
        //內容寫入FileStream
        DESCryptoServiceProvider objEncrypt = new DESCryptoServiceProvider();
        CryptoStream encStream = new CryptoStream(objFileStream, objEncrypt.CreateEncryptor(Encoding.UTF8.GetBytes(strKey), Encoding.UTF8.GetBytes(strIV)), CryptoStreamMode.Write);
        encStream.Write(objTmpStream.ToArray(), 0, objTmpStream.ToArray().Length);
        // Without FlushFinalBlock the last padded block would never reach the file, and the file
        // could not be decrypted.
        encStream.FlushFinalBlock();
        //釋放資源
        objTmpStream.Close();
        objFileStream.Close();
    }
}
