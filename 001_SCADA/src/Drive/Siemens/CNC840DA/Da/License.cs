/*
 * Checks whether the installed licence is valid. It reads the Windows product id from the registry
 * and a 48-character key from CNCnetPDM.ini, then decodes the key with DecodeInstalledLicenseNr.
 * Check returns false at the first failed test: no product id, wrong length, no dash, checksum
 * mismatch, product id mismatch, or an expiry not after today. Decoding must come before any field
 * is parsed, because the stored key holds only encoded characters.
 */
using System;

namespace SCADA.Drive.Siemens.CNC840DA.Da
{
    /// <summary>
    /// Class to check valid license
    /// </summary>
    public class License
    {
        /// <summary>
        /// Function to check license code
        /// </summary>
        /// <returns></returns>
        public bool Check()
        {
            // Stays false on every early return; only the expiry test sets it to true.
            bool Result = false;

            string ProductId = "";

            // Get Windows ProductId
            ProductId = RegistryWOW6432.GetRegKey64(RegHive.HKEY_LOCAL_MACHINE
                                      , "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion"
                                      , "ProductId");

            if (ProductId.Length == 0)
            {
                // The 32-bit lookup runs only when the first lookup returned an empty string.
                ProductId = RegistryWOW6432.GetRegKey32(RegHive.HKEY_LOCAL_MACHINE
                                          , "SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion"
                                          , "ProductId");
            }

            // Not valid, ProductId is required
            if (ProductId.Length == 0)
            {
                return Result;
            }

            string InstalledLicenseNr = "";

            // Read value
            IniFile iniFile = new IniFile("CNCnetPDM.ini");
            InstalledLicenseNr = iniFile.Read("License", "GENERAL");

            // Wrong length
            if (InstalledLicenseNr.Length != 48)
            {
                // Length is tested before decoding, which keeps the length at 48, so the fixed
                // offsets below stay inside the string.
                return Result;
            }

            // Decode License
            DecodeInstalledLicenseNr(ref InstalledLicenseNr);

            // After decoding, characters 0-1 and 7-8 of this prefix are the two checksum factors.
            string FirstPart = InstalledLicenseNr.Substring(0, 9);

            int Tens = int.Parse(FirstPart.Substring(0, 2));
            int Units = int.Parse(FirstPart.Substring(FirstPart.Length - 2, 2));
            int Number = int.Parse(FirstPart.Substring(2, 5));

            // Holds a 10-digit expiry in seconds followed by the 4-digit product of the two
            // factors.
            string LastPart = InstalledLicenseNr.Substring(InstalledLicenseNr.Length - 14, 14);

            int Multiply = int.Parse(LastPart.Substring(LastPart.Length - 4, 4));

            // Find last segment after last '-'
            int Index = InstalledLicenseNr.LastIndexOf('-');
            if (-1 == Index)
            {
                return Result;
            }

            // Split by license
            InstalledLicenseNr = InstalledLicenseNr.Substring(0, Index);
            int FirstIndex = InstalledLicenseNr.IndexOf('-');
            if (FirstIndex != -1)
            {
                // The truncated string is Index characters long, so this keeps the text between
                // the first and the last dash; with only one dash in the key, the whole prefix is
                // compared.
                InstalledLicenseNr = InstalledLicenseNr.Substring(InstalledLicenseNr.Length - (Index - FirstIndex - 1), Index - FirstIndex - 1);
            }

            // Check valid
            if (Tens * Units != Multiply)
            {
                // Reached when the factors do not multiply to the stored value; factors 12 and 34
                // need the final digits 0408.
                return Result;
            }

            // Check valid
            if (!InstalledLicenseNr.Equals(ProductId))
            {
                return Result;
            }

            //Check date
            LastPart = LastPart.Substring(0, 10);

            double Seconds = double.Parse(LastPart);

            // Get Date
            DateTime CurrentDateTime = DateTime.Now;
            DateTime ExpirationDate = new DateTime(1970, 01, 01);
            
            // Only calendar dates are compared, and strictly, so a key whose date is today already
            // fails; 86400 seconds moves the base forward one day.
            if(ExpirationDate.AddSeconds(Seconds).Date > CurrentDateTime.Date)
            {
                Result = true;
            }

            return Result;
        }

        /// <summary>
        /// Decoding function
        /// </summary>
        /// <param name="InstalledLicenseNr"></param>
        internal void DecodeInstalledLicenseNr(ref string InstalledLicenseNr)
        {
            // Convert
            char[] OneCharacter = new char[2];
            int ControlValue = 126;

            // Character to compare
            char[] ReplaceCharacters = InstalledLicenseNr.ToCharArray();

            for (int i = 0; i < InstalledLicenseNr.Length; i++)
            {
                OneCharacter = InstalledLicenseNr.Substring(i, 1).ToCharArray();

                // Each character is mirrored around 126 plus its position modulo 10; 'N' (78) at
                // position 0 gives 126 - 78 = 48, which is '0'.
                int EncodeFactor = OneCharacter[0];

                // Decode using control value + position - Character
                EncodeFactor = ControlValue + (i % 10) - EncodeFactor;

                // Convert
                OneCharacter = string.Format("{0}", (char)EncodeFactor).ToCharArray();

                // Replace
                ReplaceCharacters[i] = OneCharacter[0];
            }

            InstalledLicenseNr = new string(ReplaceCharacters);
        }
    }
}
