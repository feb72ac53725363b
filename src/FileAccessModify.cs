/*
 * Grants the local Everyone group read, write, attribute and execute rights on an existing file by
 * adding an allow rule to its access control list and writing the list back.
 */
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace Miviro.SiriusConfig
  {
  public static class FileAccessModify
    {
    public static void SetAllUsersWriteDelAccess(string fileName)
      {
      if (string.IsNullOrEmpty(fileName))
        throw new System.ArgumentNullException("fileName");


      // The well-known world SID is translated to its account name, which Windows localises, so
      // the lookup works on non-English systems too.
      SecurityIdentifier everyoneSID = new SecurityIdentifier(WellKnownSidType.WorldSid, null);
      NTAccount everyoneAccount = everyoneSID.Translate(typeof(NTAccount)) as NTAccount;
      string everyoneName = everyoneAccount.ToString();

      FileSecurity fs = File.GetAccessControl(fileName);
      // The rule is added alongside the file's existing entries rather than replacing them.
      fs.AddAccessRule(new FileSystemAccessRule(everyoneName, FileSystemRights.Read | FileSystemRights.Write | FileSystemRights.AppendData | FileSystemRights.ReadExtendedAttributes | FileSystemRights.WriteExtendedAttributes | FileSystemRights.ExecuteFile | FileSystemRights.ReadAttributes | FileSystemRights.WriteAttributes | FileSystemRights.ReadPermissions, AccessControlType.Allow));


      File.SetAccessControl(fileName, fs);
      }
    }
  }
