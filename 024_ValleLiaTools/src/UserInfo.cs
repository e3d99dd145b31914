/*
 * Holds a user's registration and contact strings and moves them between two stores: plain
 * SettingsProvider keys under "Application.UserInfo.", and an encrypted file. Load(string) and
 * Save(string) carry the whole record as one tab-joined UTF-8 string, encrypted with a Rijndael
 * key and IV derived from Environment.UserName. A file written under one user name therefore
 * decrypts only under the same name. CommandDispName travels only through the file, never through
 * the settings keys. The file methods report failure by returning false instead of throwing.
 */
namespace ValleLia.Tools
{
  using System;
  using System.IO;
  using System.Security;
  using System.Security.Cryptography;
  using System.Text;


  public class UserInfo
  {
    private string registPCName;
    private string registUserName;
    private string commandDispName;
    private string name;
    private string company;
    private string point;
    private string dep;
    private string tel;
    private string mail;
    /// <summary>
    /// All fields start as "", so the properties return "" rather than null until assigned.
    /// </summary>
    public UserInfo()
    {
      registPCName = "";
      registUserName = "";
      commandDispName = "";
      name = "";
      company = "";
      point = "";
      dep = "";
      tel = "";
      mail = "";
    }
    /// <summary>
    /// Each value is preset to "" before GetValue, so a field becomes "" whenever its key is not
    /// assigned. The method always returns true and leaves commandDispName untouched.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool Load(SettingsProvider settingsProvider)
    {
      string val = null;
      string val2 = null;
      string val3 = null;
      string val4 = null;
      string val5 = null;
      string val6 = null;
      string val7 = null;
      string text;
      string key;
      text = "";
      key = "Application.UserInfo.RegistPCName";
      settingsProvider.GetValue(key, ref text);
      this.registPCName = text;
      val = "";
      string key2;
      key2 = "Application.UserInfo.RegistUserName";
      settingsProvider.GetValue(key2, ref val);
      this.registUserName = val;
      val2 = "";
      string key3;
      key3 = "Application.UserInfo.Name";
      settingsProvider.GetValue(key3, ref val2);
      this.name = val2;
      val3 = "";
      string key4;
      key4 = "Application.UserInfo.Company";
      settingsProvider.GetValue(key4, ref val3);
      this.company = val3;
      val4 = "";
      string key5;
      key5 = "Application.UserInfo.Point";
      settingsProvider.GetValue(key5, ref val4);
      this.point = val4;
      val5 = "";
      string key6;
      key6 = "Application.UserInfo.Dep";
      settingsProvider.GetValue(key6, ref val5);
      this.dep = val5;
      val6 = "";
      string key7;
      key7 = "Application.UserInfo.Tel";
      settingsProvider.GetValue(key7, ref val6);
      this.tel = val6;
      val7 = "";
      string key8;
      key8 = "Application.UserInfo.Mail";
      settingsProvider.GetValue(key8, ref val7);
      this.mail = val7;
      GC.KeepAlive(this);
      return true;
    }
    /// <summary>
    /// Reads the whole file into one buffer and decrypts it. Any exception, from a missing file to
    /// a decryption failure, makes the method return false. Fields are assigned only after
    /// decryption and splitting succeed, so a failed load keeps the previous values.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool Load(string filename)
    {
      FileStream val;
      byte[] array;
      bool result = true;
      val = null;

      try
      {
        val = new FileStream(filename, FileMode.Open);
        // The file length is cast to int, so the whole file must fit in one array.
        array = new byte[(int)val.Length];
        new BinaryReader(val).Read(array, 0, array.Length);
        this.DecryptUserInfo(array);
      }
      catch (Exception)
      {
        result = false;
      }
      finally
      {
        if (val != null)
        {
          // Closing the stream in finally also releases the file when reading or decryption
          // throws.
          val.Close();
        }
      }

      GC.KeepAlive(this);
      return result;
    }
    /// <summary>
    /// Encrypts before opening the file because FileMode.Create truncates an existing file, so an
    /// encryption error leaves the old file intact. A failure during the write itself can still
    /// leave a truncated file, reported as false.
    /// </summary>
    [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
    public bool Save(string filename)
    {
      FileStream val;
      byte[] array;
      bool result = true;
      val = null;
      try
      {
        array = this.EncryptUserInfo();
        val = new FileStream(filename, FileMode.Create);
        new BinaryWriter(val).Write(array, 0, array.Length);
      }
      catch (Exception)
      {
        result = false;
      }
      finally
      {
        if (val != null)
        {
          val.Close();
        }
      }

      GC.KeepAlive(this);
      return result;
    }
    /// <summary>
    /// Deletes the same eight keys that Load(SettingsProvider) reads; CommandDispName has no key.
    /// </summary>
    public static void RemoveParameters(SettingsProvider settingsProvider)
    {
      string key;
      key = "Application.UserInfo.RegistPCName";
      settingsProvider.Remove(key);

      string key2;
      key2 = "Application.UserInfo.RegistUserName";
      settingsProvider.Remove(key2);

      string key3;
      key3 = "Application.UserInfo.Name";
      settingsProvider.Remove(key3);

      string key4;
      key4 = "Application.UserInfo.Company";
      settingsProvider.Remove(key4);

      string key5;
      key5 = "Application.UserInfo.Point";
      settingsProvider.Remove(key5);

      string key6;
      key6 = "Application.UserInfo.Dep";
      settingsProvider.Remove(key6);

      string key7;
      key7 = "Application.UserInfo.Tel";
      settingsProvider.Remove(key7);

      string key8;
      key8 = "Application.UserInfo.Mail";
      settingsProvider.Remove(key8);

    }
    public string RegistPCName
    {
      get
      {
        return this.registPCName;
      }
      set
      {
        this.registPCName = value;
      }
    }
    public string RegistUserName
    {
      get
      {
        return this.registUserName;
      }
      set
      {
        this.registUserName = value;
      }
    }
    public string CommandDispName
    {
      get
      {
        return this.commandDispName;
      }
      set
      {
        this.commandDispName = value;
      }
    }
    public string Name
    {
      get
      {
        return this.name;
      }
      set
      {
        this.name = value;
      }
    }
    public string Company
    {
      get
      {
        return this.company;
      }
      set
      {
        this.company = value;
      }
    }
    public string Point
    {
      get
      {
        return this.point;
      }
      set
      {
        this.point = value;
      }
    }
    public string Dep
    {
      get
      {
        return this.dep;
      }
      set
      {
        this.dep = value;
      }
    }
    public string Tel
    {
      get
      {
        return this.tel;
      }
      set
      {
        this.tel = value;
      }
    }
    public string Mail
    {
      get
      {
        return this.mail;
      }
      set
      {
        this.mail = value;
      }
    }
    /// <summary>
    /// Joins nine fields with tabs in a fixed order: RegistPCName, RegistUserName, Name, Company,
    /// Point, Dep, Tel, Mail, CommandDispName. DecryptUserInfo splits them in the same order. A tab
    /// inside any value adds a field and shifts all later ones, and null fields concatenate as
    /// empty strings.
    /// </summary>
    private byte[] EncryptUserInfo()
    {
      string text;
      string mailText;
      byte[] bytes;
      string commandDispNameText = this.commandDispName;
      text = "\t";
      mailText = this.mail;
      string telText = this.tel;
      string depText = this.dep;
      string pointText = this.point;
      string companyText = this.company;
      string nameText = this.name;
      string registUserNameText = this.registUserName;
      string joined = this.registPCName + text + registUserNameText + text + nameText + text + companyText + text + pointText + text + depText + text + telText + text + mailText + text + commandDispNameText;
      bytes = Encoding.UTF8.GetBytes(joined);
      RijndaelManaged rijndaelManaged = this.GetRijndaelManaged();
      int length = bytes.Length;
      // TransformFinalBlock pads and encrypts the whole buffer in one call, using
      // RijndaelManaged's default CBC mode and PKCS7 padding. The output length is therefore a
      // multiple of 16 bytes.
      byte[] result = rijndaelManaged.CreateEncryptor().TransformFinalBlock(bytes, 0, length);
      GC.KeepAlive(this);
      return result;
    }
    /// <summary>
    /// Exceptions from the decryptor, such as those caused by a different user name or a damaged
    /// file, propagate to Load(string).
    /// </summary>
    private void DecryptUserInfo(byte[] encryptedTextByte)
    {
      char[] array = default;
      byte[] bytes = default;

      RijndaelManaged rijndaelManaged = this.GetRijndaelManaged();
      int length = encryptedTextByte.Length;
      bytes = rijndaelManaged.CreateDecryptor().TransformFinalBlock(encryptedTextByte, 0, length);
      string text = Encoding.UTF8.GetString(bytes);
      array = new char[]
      {
      '\t'
      };
      string[] fields = text.Split(array);
      // With fewer than eight fields, every field stays unchanged. With exactly eight, all are set
      // except commandDispName, which keeps its value. Fields past the ninth are ignored.
      if (fields.Length >= 8)
      {
        this.registPCName = fields[0];
        this.registUserName = fields[1];
        this.name = fields[2];
        this.company = fields[3];
        this.point = fields[4];
        this.dep = fields[5];
        this.tel = fields[6];
        this.mail = fields[7];
      }
      if (fields.Length >= 9)
      {
        this.commandDispName = fields[8];
      }
    }
    /// <summary>
    /// Derives the key with Rfc2898DeriveBytes (PBKDF2), using Environment.UserName as the
    /// password, a fixed salt string and 1000 iterations. RijndaelManaged defaults to a 256-bit key
    /// and a 128-bit block, so 32 key bytes and then the next 16 IV bytes come from one derivation
    /// stream. Encryption and decryption get identical values for the same user name.
    /// </summary>
    private RijndaelManaged GetRijndaelManaged()
    {
      RijndaelManaged result;
      Rfc2898DeriveBytes rfc2898DeriveBytes;
      byte[] bytes;
      string text = "<USERINFO_SALT>";
      string userName = Environment.UserName;
      bytes = Encoding.UTF8.GetBytes(text);
      rfc2898DeriveBytes = new Rfc2898DeriveBytes(userName, bytes);
      // Set before any GetBytes call, which is when the derivation uses it.
      rfc2898DeriveBytes.IterationCount = 1000;
      result = new RijndaelManaged();
      result.Key = rfc2898DeriveBytes.GetBytes(result.KeySize / 8);
      result.IV = rfc2898DeriveBytes.GetBytes(result.BlockSize / 8);
      GC.KeepAlive(this);
      return result;
    }
  }
}
