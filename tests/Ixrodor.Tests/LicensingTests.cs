using System;
using System.IO;
using System.ServiceModel;
using Ixrodor.License;
using Ixrodor.Stubs;
using Newtonsoft.Json;
using WixCheck.ValidateSerialNumber;
using Xunit;

namespace Ixrodor.Tests
{
    public class LicensingTests
    {
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void UserDataSavedToFileLoadsBackFieldForField(bool encrypt)
        {
            string path = Path.GetTempFileName();
            var data = new LicenseUserData
            {
                SerialNo = "SN-0042", Name = "Ann Lee", Email = "ann@example.com", Company = "Scaff Co", Phone = "555",
                AppCode = "ISD", LicenseID = "L-7", LicenseType = "Full", LastTimeValidated = new DateTime(2024, 5, 6, 7, 8, 9),
                MachineCode = "MC-1", IsEvaluation = true, freePasses = 3, LastMessageTime = new DateTime(2024, 5, 1)
            };
            Assert.True(data.SaveToFile(path, encrypt));
            // With encryption the serial number must not be readable in the file; without it, it
            // must be.
            Assert.Equal(encrypt, !File.ReadAllText(path).Contains("SN-0042"));

            LicenseUserData loaded = LicenseUserData.LoadFromFile(path, encrypt);
            // Comparing the JSON of both checks every serialized field at once.
            Assert.Equal(JsonConvert.SerializeObject(data), JsonConvert.SerializeObject(loaded));
            File.Delete(path);
        }

        [Theory]
        [InlineData("not base64 !!", true, "seems to be corrupted")]
        [InlineData("{ broken", false, "Error loading user license data")]
        public void CorruptFileIsReportedAndLoadsEmpty(string content, bool encrypted, string report)
        {
            string path = Path.GetTempFileName();
            File.WriteAllText(path, content);
            var error = new StringWriter();
            // Load errors are written to Console.Error, not thrown; the writer is process-wide, so
            // it is put back in finally.
            TextWriter old = Console.Error;
            Console.SetError(error);
            try
            {
                LicenseUserData loaded = LicenseUserData.LoadFromFile(path, encrypted);
                // A corrupt file loads as empty user data instead of failing.
                Assert.Equal(JsonConvert.SerializeObject(new LicenseUserData()), JsonConvert.SerializeObject(loaded));
            }
            finally { Console.SetError(old); File.Delete(path); }
            Assert.Contains(report, error.ToString());
        }

        [Fact]
        public void SerialNumberRefusalReachesCaller()
        {
            using var server = new LicenseServerStandIn();
            var client = new SerialNumberValidatorClient(new BasicHttpBinding(), new EndpointAddress(server.Address));
            // The server's fault text must reach the caller unchanged as the FaultException
            // message.
            var fault = Assert.Throws<FaultException>(() => client.ValidateSerialNumber("key", "SN-0042", 6.4));
            Assert.Equal(LicenseServerStandIn.Refusal, fault.Message);
        }
    }
}
