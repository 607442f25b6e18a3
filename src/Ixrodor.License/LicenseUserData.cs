/*
 * Stores a user's license record as JSON in a local file, optionally encrypted with AES through
 * Utils.Crypto. SaveToFile serializes this instance and writes it, and the static LoadFromFile
 * reads, optionally decrypts and deserializes it. Both methods use the same key literal, and the
 * encrypt flags must match on save and load. Errors are shown through Helpers rather than thrown.
 */
using Newtonsoft.Json;
using System;
using System.Runtime.Serialization;
using System.IO;
using Ixrodor.License.Utils;
using System.Runtime.Serialization.Json;

namespace Ixrodor.License
{
    /// <summary>
    /// With DataContract on the class, Json.NET serializes only members marked DataMember, so a new
    /// field needs the attribute to be saved.
    /// </summary>
    [DataContractAttribute]
    public class LicenseUserData
    {
        public static readonly string LicenseUserDataRootTag = "LicenseUserData";

        [DataMemberAttribute]
        public string SerialNo;
        [DataMemberAttribute]
        public string Name;
        [DataMemberAttribute]
        public string Email;
        [DataMemberAttribute]
        public string Company;
        [DataMemberAttribute]
        public string Phone;
        [DataMemberAttribute]
        public string AppCode;
        [DataMemberAttribute]
        public string LicenseID;
        [DataMemberAttribute]
        public string LicenseType;
        [DataMemberAttribute]
        public DateTime? LastTimeValidated;
        [DataMemberAttribute]
        public string MachineCode;
        [DataMemberAttribute]
        public bool? IsEvaluation;
        [DataMemberAttribute]
        public int? freePasses;

		[DataMemberAttribute]
		public DateTime? LastMessageTime;
		
		/// <summary>
		/// Save current user information to local file
		/// </summary>
		public bool SaveToFile(string filePath, bool encrypt = true)
        {
            string key = "YOUR_ENCRYPTION_KEY";

            try
            {
                string UserDataJson = JsonConvert.SerializeObject(this);

                if (encrypt)
                {
                    UserDataJson = Utils.Crypto.EncryptStringAES(UserDataJson, key);
                }

                // WriteAllText replaces any existing file, so each save overwrites the previous
                // record.
                File.WriteAllText(filePath, UserDataJson);
                return true;
            }
            catch (Exception ex)
            {
                Helpers.ShowError(ex, "Error saving user license data");
            }

            // Reached only after an exception, which has already been shown to the user.
            return false;
        }

        /// <summary>
        /// Load user info from a local file.
        /// </summary>
        public static LicenseUserData LoadFromFile(string filePath, bool encrypted = true)
        {
            LicenseUserData userData = new LicenseUserData();
            string key = "YOUR_ENCRYPTION_KEY";

            try
            {
                if (File.Exists(filePath))
                {
                    string UserDataJson = File.ReadAllText(filePath);
                    
                    if (encrypted)
                    {
                        UserDataJson = Utils.Crypto.DecryptStringAES(UserDataJson, key);
                    }

                    return JsonConvert.DeserializeObject<LicenseUserData>(UserDataJson);

                }
            }
            catch (Exception ex)
            {
                // A failure whose message reports invalid Base-64 input is treated as a corrupted
                // file: it is logged, and the user is asked to delete it. Any other error gets the
                // generic message.
                if (ex.Message.Contains("The input is not a valid Base-64 string"))
                {
                    MessageService.LogError(ex, "", "LoadFromFile");
                    Helpers.ShowWarning(@"Unable to read user license info", @"The user license info file seems to be corrupted and cannot be read. Please delete the file: " + filePath);
                }
                else
                {
                    Helpers.ShowError(ex, "Error loading user license data");
                }
            }

            // Reached when the file is missing or loading failed, so the caller gets a fresh
            // instance with every field unset instead of null.
            return userData;
        }
    }
}
