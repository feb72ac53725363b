/*
 * Keeps one settings object of a DataContract type in memory and mirrors it to an XML file in the
 * data directory. The constructor checks the contract attribute, builds the path and loads the
 * file; if loading yields nothing, a new default object is created and saved at once. Actualize
 * replaces the object under a lock and writes it, rolling back on failure. A write counts as
 * successful only after the file's access rules have also been widened.
 */
using System;
using System.IO;
using System.Xml;
using System.Runtime.Serialization;
using Miviro.SiriusConfig;

namespace Miviro.SiriusConfig
  {
  public class SettingManager<T>
    {
    private readonly string appSettingsFileName;

    public T Setting { get; private set; }



    public SettingManager(string fileName)
      {
      Type type = typeof(T);     //Získání typu T - je-li atribut - [DataContract] OK, v opačném případě, vygeneruje exception
      var attributes = type.GetCustomAttributes(typeof(DataContractAttribute), true);
      // The check runs before any file access, so an unsuitable T fails at construction instead of
      // at the first read or write.
      if (attributes == null || attributes.Length == 0)
        throw new FormatException("Generický typ musí obsahovat atribut [DataContract]");

      appSettingsFileName = Path.Combine(DataDirectoryPath.GetDataDirectory(), fileName);

      loadFromXml();
      }


    readonly object readWriteLock = new object();


    private void loadFromXml()
      {
      try
        {
        if (File.Exists(appSettingsFileName))
          {
          using (var fileReader = XmlReader.Create(appSettingsFileName))
            {
            DataContractSerializer serializer = new DataContractSerializer(typeof(T));
            this.Setting = (T)serializer.ReadObject(fileReader);
            }
          }
        }
      catch
        {
        // Any read failure lands here, such as malformed XML or content that no longer matches the
        // contract. For a struct T the boxed default is never null, so in that case no new file is
        // written.
        Setting = default(T);
        }

      //Nepodařilo se načíst ze souboru -> vytvářím default
      if ((object)Setting == null)
        {
        Type type = typeof(T);
        // Assembly.CreateInstance calls the public parameterless constructor, so T needs one for
        // defaults to be built.
        Setting = (T)type.Assembly.CreateInstance(type.FullName);
        // Writing the defaults at once leaves a file in place after the first run; the result of
        // this write is not checked.
        saveToXml();
        }
      }



    /// <summary>
    /// Replaces and saves the settings; if saving fails the previous object is restored and written
    /// again, so a half-written or unsecured file does not keep the rejected settings.
    /// </summary>
    public bool Actualize(T newSetting)
      {
      lock (readWriteLock)
        {
        // The current object is kept so it can be put back if the new one cannot be written.
        var back = Setting;
        Setting = newSetting;
        if (saveToXml() == true)
          {
          return true;
          }
        else
          {
          Setting = back;
          saveToXml();
          return false;
          }
        }
      }



    private bool saveToXml()
      {
      if ((object)Setting == null)
        return false;

      try
        {
        var appSetFileDir = Path.GetDirectoryName(appSettingsFileName);
        if (!Directory.Exists(appSetFileDir))
          Directory.CreateDirectory(appSetFileDir);

        // Entitize writes line-break characters as character references so a normalising reader
        // gets them back unchanged; NewLineOnAttributes has effect only because Indent is on.
        var settings = new XmlWriterSettings()
          {
          NewLineHandling = NewLineHandling.Entitize,
          NewLineOnAttributes = true,
          Indent = true
          };

        using (var fileWriter = XmlWriter.Create(appSettingsFileName, settings))
          {
          DataContractSerializer serializer = new DataContractSerializer(typeof(T));
          serializer.WriteObject(fileWriter, Setting);
          }

        // The access rules are set after every write, so a file recreated here also becomes
        // writable by the Everyone group. If this step throws, the method reports failure even
        // though the XML was already written.
        FileAccessModify.SetAllUsersWriteDelAccess(appSettingsFileName);
        return true;
        }
      catch
        {
        return false;
        }
      }
    }
  }
