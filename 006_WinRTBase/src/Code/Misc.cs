/*
 * Provides static helpers for a WinRT app: AES encryption of strings and byte arrays, currency
 * formatting, turning VoIP and callback call states into display text, page navigation, SMS length
 * and segment counting, and a single-instance message dialog. Every cipher method rebuilds its key
 * the same way, by hashing a fixed passphrase with MD5, so a value can only be decrypted by the
 * overload pair that shares its passphrase. SmsInfo relies on IsSmSUTF16 to choose between the GSM
 * 7-bit and UTF-16 length rules, and MaxCharacterCount uses the same per-segment limits.
 */
using System;
using System.Text;

using Windows.Security.Cryptography;
using Windows.Security.Cryptography.Core;
using Windows.Storage.Streams;
using Windows.UI.Popups;


namespace WinRTBase.Code
{
    public class Misc
    {
        /// <summary>
        /// Holds the dialog while it is on screen; a non-null value means MessageBoxRT is showing
        /// one and will ignore further calls.
        /// </summary>
        private static MessageDialog _MessageDialog = null;
        /// <summary>
        /// Turns a passphrase into 16 bytes of key material by hashing its UTF-8 bytes with MD5,
        /// which gives an AES-128 key to every cipher method here.
        /// </summary>
        private static IBuffer GetMD5Hash(string key)
        {
            // Convert the message string to binary data.
            IBuffer keyMaterial = CryptographicBuffer.ConvertStringToBinary(key, BinaryStringEncoding.Utf8);

            // Create a HashAlgorithmProvider object.
            HashAlgorithmProvider hashAlgorithmProvider = HashAlgorithmProvider.OpenAlgorithm(HashAlgorithmNames.Md5);

            // Hash the message.
            IBuffer hashedData = hashAlgorithmProvider.HashData(keyMaterial);

            // Verify that the hash length equals the length specified for the algorithm.
            if (hashedData.Length != hashAlgorithmProvider.HashLength)
            {
                // In the string overloads this exception is caught and becomes an empty result;
                // the byte overloads pass it on to the caller.
                throw new Exception("There was an error creating the hash");
            }
            return hashedData;
        }

        /// <summary>
        /// Returns the Base64 text of the AES-ECB, PKCS7-padded ciphertext of the UTF-8 input, or
        /// an empty string if any step throws; even an empty input yields one padded 16-byte block
        /// and so a non-empty result.
        /// </summary>
        public static string Encrypt(string toEncrypt)
        {
            string returnValue;
            try
            {
                // This passphrase differs from the one the byte-array overloads use, so their
                // ciphertexts cannot be mixed.
                IBuffer keyMaterial = GetMD5Hash("<string-encryption-key>");

                // Convert the plaintext string to a binary buffer.
                //
                IBuffer plainText = CryptographicBuffer.ConvertStringToBinary(toEncrypt, BinaryStringEncoding.Utf8);

                // Open a symmetric algorithm provider for the specified algorithm.
                SymmetricKeyAlgorithmProvider symProvider = SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithmNames.AesEcbPkcs7);

                // ECB mode takes no IV, which is why null is passed as the IV in the Encrypt call.
                CryptographicKey cryptokey = symProvider.CreateSymmetricKey(keyMaterial);

                // Use the cipherMaterial to encrypt the buffer
                //
                IBuffer cipherBuffer = CryptographicEngine.Encrypt(cryptokey, plainText, null);

                // convert the encrypted cphertext buffer to a string
                //
                returnValue = CryptographicBuffer.EncodeToBase64String(cipherBuffer);


            }
            catch (Exception)
            {
                // Callers cannot tell failure apart from any other empty result, because the
                // exception is not reported.
                returnValue = "";
            }
            return returnValue;
        }

        /// <summary>
        /// Reverses the string Encrypt, Base64 decoding then AES-ECB decrypting with the same
        /// derived key; invalid Base64, a wrong key or bad padding all end in an empty string.
        /// </summary>
        public static string Decrypt(string cipherString)
        {
            string returnValue = "";
            try
            {
                IBuffer keyMaterial = GetMD5Hash("<string-encryption-key>");

                // convert the base64 ciphertext string to a buffer
                //
                IBuffer cipherBuffer = CryptographicBuffer.DecodeFromBase64String(cipherString);

                // Open a symmetric algorithm provider for the specified algorithm.
                SymmetricKeyAlgorithmProvider symProvider = SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithmNames.AesEcbPkcs7);

                CryptographicKey cryptokey = symProvider.CreateSymmetricKey(keyMaterial);

                // Use the cipherMaterial to decrypt the buffer
                //
                IBuffer plainBuffer = CryptographicEngine.Decrypt(cryptokey, cipherBuffer, null);


                // Convert the decrypted plain text buffer to the string
                returnValue = CryptographicBuffer.ConvertBinaryToString(BinaryStringEncoding.Utf8, plainBuffer);

            }
            catch (Exception)
            {
                // An empty return is ambiguous: it can mean failure or a ciphertext whose
                // plaintext was empty.
                returnValue = "";
            }
            return returnValue;
        }

        /// <summary>
        /// Encrypts raw bytes with AES-ECB and PKCS7 padding; the output length is the input length
        /// rounded up to the next multiple of 16, so 20 bytes become 32 and 16 bytes become 32.
        /// Unlike the string overload, errors propagate to the caller.
        /// </summary>
        public static byte[] Encrypt(byte[] unencryptedData)
        {
            IBuffer keyMaterial = GetMD5Hash("<data-encryption-key>");

            // Open a symmetric algorithm provider for the specified algorithm.
            SymmetricKeyAlgorithmProvider symProvider = SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithmNames.AesEcbPkcs7);
            
            CryptographicKey cryptokey = symProvider.CreateSymmetricKey(keyMaterial);

            IBuffer buffPlainText = CryptographicBuffer.CreateFromByteArray(unencryptedData);
            IBuffer buffCipherText;

            buffCipherText = CryptographicEngine.Encrypt(cryptokey, buffPlainText, null);
            byte[] encryptedData;
            CryptographicBuffer.CopyToByteArray(buffCipherText, out encryptedData);
            return encryptedData;
        }


        /// <summary>
        /// Reverses the byte-array Encrypt with the same passphrase and mode; exceptions from
        /// padding or block-length checks are not caught here.
        /// </summary>
        public static byte[] Decrypt(byte[] encryptedData)
        {
            IBuffer keyMaterial = GetMD5Hash("<data-encryption-key>");
            IBuffer encryptedTest = CryptographicBuffer.CreateFromByteArray(encryptedData);

            // Open a symmetric algorithm provider for the specified algorithm.
            SymmetricKeyAlgorithmProvider symProvider = SymmetricKeyAlgorithmProvider.OpenAlgorithm(SymmetricAlgorithmNames.AesEcbPkcs7);

            CryptographicKey cryptokey = symProvider.CreateSymmetricKey(keyMaterial);

            IBuffer buffPlainText = CryptographicEngine.Decrypt(cryptokey, encryptedTest, null);
            byte[] unencryptedData;
            CryptographicBuffer.CopyToByteArray(buffPlainText, out unencryptedData);
            return unencryptedData;
        }

        /// <summary>
        /// Formats the amount with the currency pattern and decimal places of the user's home
        /// region, but with the given symbol in place of that region's own symbol.
        /// </summary>
        public static string CurrencyToString(decimal value, string CurrencySymbol)
        {
            // Building a new CultureInfo gives a writable NumberFormat, so setting the symbol
            // below changes only this call's formatting, not any shared culture.
            System.Globalization.CultureInfo ci = new System.Globalization.CultureInfo(Windows.System.UserProfile.GlobalizationPreferences.HomeGeographicRegion);
            System.Globalization.NumberFormatInfo numberFormatInfo = ci.NumberFormat;
            numberFormatInfo.CurrencySymbol = CurrencySymbol;
            return value.ToString("C", ci);
        }


        /// <summary>
        /// Maps a VoIP call's current state to status text; only the Ended state consults the end
        /// cause.
        /// </summary>
        public static string CallStateToReadableString(Cynotor.Vccb.Session.Call.Voip call)
        {
            switch (call.CurrentState)
            {
                case Cynotor.Vccb.Session.Call.Voip.StateEnum.Dialing:
                    return "dialing...";

                case Cynotor.Vccb.Session.Call.Voip.StateEnum.Ringing:
                    return "ringing...";

                case Cynotor.Vccb.Session.Call.Voip.StateEnum.Connected:
                    return "connected";

                case Cynotor.Vccb.Session.Call.Voip.StateEnum.Ended:
                    // Builds "header: text", where the header is looked up for the key "Ended" and
                    // the text comes from passing the readable end cause to GetMediumText.
                    return string.Format("{0}: {1}", Cynotor.Vccb.ErrorServerInfo.Instance.GetHeader("Ended"), 
                        Cynotor.Vccb.ErrorServerInfo.Instance.GetMediumText(CallEndCauseToReadableString(call.EndCause)));

                // Any state not listed falls back to text that includes the enum value, so new
                // states still display something.
                default:
                    return string.Format("unknown call state {0}", call.CurrentState);
            }
        }

        /// <summary>
        /// Maps a VoIP end cause to a user-facing phrase; unlisted causes produce a generic message
        /// that includes the enum value.
        /// </summary>
        public static string CallEndCauseToReadableString(Cynotor.Vccb.Session.Call.Voip.EndCauseEnum endcause)
        {
            switch (endcause)
            {
                case Cynotor.Vccb.Session.Call.Voip.EndCauseEnum.Busy:
                    return "busy";

                case Cynotor.Vccb.Session.Call.Voip.EndCauseEnum.ConnectionLost:
                    return "connection lost";

                case Cynotor.Vccb.Session.Call.Voip.EndCauseEnum.NoAnswer:
                    return "the other party did not answer your call";

                case Cynotor.Vccb.Session.Call.Voip.EndCauseEnum.NormalRemote:
                    return "the other party ended the call";

                case Cynotor.Vccb.Session.Call.Voip.EndCauseEnum.NormalLocal:
                    return "you ended the call";

                case Cynotor.Vccb.Session.Call.Voip.EndCauseEnum.BalanceTooLow:
                    return "balance too low";

                case Cynotor.Vccb.Session.Call.Voip.EndCauseEnum.InvalidNumber:
                    return "invalid number";

                case Cynotor.Vccb.Session.Call.Voip.EndCauseEnum.NoCaptureDeviceAvailable:
                    return "no microphone available";

                case Cynotor.Vccb.Session.Call.Voip.EndCauseEnum.NoRenderDeviceAvailable:
                    return "no speaker device available";

                default:
                    return string.Format("call ended due to unknown reason ({0})", endcause);
            }
        }

        /// <summary>
        /// Same idea as the VoIP version, but for callback calls, whose states are tracked
        /// separately for the A side and the B side.
        /// </summary>
        public static string CallBackCallStateToReadableString(Cynotor.Vccb.Session.Call.Callback cbCall)
        {
            switch (cbCall.CurrentState)
            {
                // Both legs share one text, so the user sees "dialing..." whichever side is being
                // dialled.
                case Cynotor.Vccb.Session.Call.Callback.StateEnum.ASideDialing:
                case Cynotor.Vccb.Session.Call.Callback.StateEnum.BSideDialing:
                    return "dialing...";

                case Cynotor.Vccb.Session.Call.Callback.StateEnum.ASideRinging:
                case Cynotor.Vccb.Session.Call.Callback.StateEnum.BSideRinging:
                    return "ringing...";

                case Cynotor.Vccb.Session.Call.Callback.StateEnum.ASideConnected:
                case Cynotor.Vccb.Session.Call.Callback.StateEnum.BSideConnected:
                    return "connected";

                case Cynotor.Vccb.Session.Call.Callback.StateEnum.Ended:
                    return string.Format("{0}: {1}", Cynotor.Vccb.ErrorServerInfo.Instance.GetHeader("Ended"),
                        Cynotor.Vccb.ErrorServerInfo.Instance.GetMediumText(CallBackEndCauseToReadableString(cbCall.EndCause)));
                
                // SessionStarted is the only callback state with no VoIP equivalent.
                case Cynotor.Vccb.Session.Call.Callback.StateEnum.SessionStarted:
                    return "Setting up call";

                default:
                    return string.Format("unknown call state {0}", cbCall.CurrentState);
            }
        }

        /// <summary>
        /// Callback end causes include SystemFailure and NotFound, which the VoIP mapping lacks,
        /// and omit the device-availability causes.
        /// </summary>
        public static string CallBackEndCauseToReadableString(Cynotor.Vccb.Session.Call.Callback.EndCauseEnum endcause)
        {
            switch (endcause)
            {
                case Cynotor.Vccb.Session.Call.Callback.EndCauseEnum.Busy:
                    return "busy";

                case Cynotor.Vccb.Session.Call.Callback.EndCauseEnum.ConnectionLost:
                    return "connection lost";

                case Cynotor.Vccb.Session.Call.Callback.EndCauseEnum.NoAnswer:
                    return "the other party did not answer your call";

                case Cynotor.Vccb.Session.Call.Callback.EndCauseEnum.NormalRemote:
                    return "the other party ended the call";

                case Cynotor.Vccb.Session.Call.Callback.EndCauseEnum.NormalLocal:
                    return "you ended the call";

                case Cynotor.Vccb.Session.Call.Callback.EndCauseEnum.SystemFailure:
                    return "system failure";

                case Cynotor.Vccb.Session.Call.Callback.EndCauseEnum.NotFound:
                    return "number does not exist";

                case Cynotor.Vccb.Session.Call.Callback.EndCauseEnum.BalanceTooLow:
                    return "balance too low";

                case Cynotor.Vccb.Session.Call.Callback.EndCauseEnum.InvalidNumber:
                    return "invalid number";

                default:
                    return string.Format("call ended due to unknown reason ({0})", endcause);
            }
        }

        /// <summary>
        /// Navigates the app's root frame to the given page type and passes the optional parameter
        /// on to the target page.
        /// </summary>
        public static void Navigate(Type sourcePageType, object navigationParameter = null)
        {
            // If the window content is not a Frame, the cast yields null and the next line throws
            // a NullReferenceException.
            Windows.UI.Xaml.Controls.Frame rootFrame = Windows.UI.Xaml.Window.Current.Content as Windows.UI.Xaml.Controls.Frame;
            rootFrame.Navigate(sourcePageType, navigationParameter);
        }

        /// <summary>
        /// Gives the character capacity for a number of SMS segments: a single segment holds 160
        /// GSM characters or 70 UTF-16 ones, while each segment of a multipart message holds 153 or
        /// 67. For example, 3 GSM segments give 459 and 3 UTF-16 segments give 201; 0 segments give
        /// 0.
        /// </summary>
        public static int MaxCharacterCount(bool Utf16, int NumberOfMessages)
        {
            if (!Utf16)
            {
                if (NumberOfMessages == 1)
                    return 160;
                else
                    return NumberOfMessages * 153;
            }
            else
            {
                if (NumberOfMessages == 1)
                    return 70;
                else
                    return NumberOfMessages * 67;
            }
        }

        /// <summary>
        /// Reports how many segments the text needs, how many characters it uses
        /// (iMessagePosition), and the total capacity of those segments (iMessageSize), following
        /// the same limits as MaxCharacterCount. A null text throws on the Length access.
        /// </summary>
        public static void SmsInfo(string smsText, out int iNrOfMessages, out int iMessagePosition, out int iMessageSize)
        {
            int smsTextLen = smsText.Length;
            int byteLength = System.Text.Encoding.UTF8.GetByteCount(smsText);
            // The encoding is chosen once for the whole text: a single character outside the
            // accepted set moves everything onto the smaller UTF-16 limits.
            if (!IsSmSUTF16(smsText))
            {
                // GSM 7bit alphabet, calculate how many extended escape characters
                int countChars = 0;  // requires 2 characters (escape char + character)
                for (int x = 0; x < smsTextLen; x++)
                {
                    // These characters, together with the one whose code is 12, take two GSM
                    // positions each, so each adds one to the count.
                    if (smsText[x] == 12 || smsText[x] == '^' || smsText[x] == '{' || smsText[x] == '}' ||
                        smsText[x] == '\\' || smsText[x] == '[' || smsText[x] == '~' || smsText[x] == ']' || smsText[x] == '|' || smsText[x] == '€')
                    {
                        countChars += 1;
                    }
                }
                // Example: 150 characters including six '{' count as 156, which fits in one
                // segment, giving 1 message, size 160, position 156.
                if ((smsTextLen + countChars) <= 160)
                {
                    iNrOfMessages = 1;
                    iMessageSize = 160;
                }
                else
                {
                    // Example: 200 plain characters need ceil(200 / 153) = 2 segments, giving size
                    // 306 and position 200.
                    iNrOfMessages = (int)Math.Ceiling((double)(smsTextLen + countChars) / 153.0);
                    iMessageSize = iNrOfMessages * 153;
                }
                // Position counts escape characters twice, so it can exceed the string length.
                iMessagePosition = smsTextLen + countChars;
            }
            else
            {
                // UTF-16
                if (smsTextLen <= 70)
                {
                    iNrOfMessages = 1;
                    iMessageSize = 70;
                }
                else
                {
                    // Example: 100 UTF-16 characters need ceil(100 / 67) = 2 segments, giving size
                    // 134.
                    iNrOfMessages = (int)Math.Ceiling((double)smsTextLen / 67.0);
                    iMessageSize = iNrOfMessages * 67;
                }
                iMessagePosition = smsTextLen;
            }
        }

        /// <summary>
        /// Returns true as soon as it finds a character outside the set accepted below, and false
        /// for an empty string or one made only of accepted characters.
        /// </summary>
        public static bool IsSmSUTF16(string sText)
        {
            foreach (char c in sText)
            {
                switch ((int)c)
                {
                    // Each listed code is accepted and moves on to the next character; code 96 and
                    // all codes not listed fall through to the return true.
                    case 0:
                    case 10:
                    case 12:
                    case 13:
                    case 32:
                    case 33:
                    case 34:
                    case 35:
                    case 36:
                    case 37:
                    case 38:
                    case 39:
                    case 40:
                    case 41:
                    case 42:
                    case 43:
                    case 44:
                    case 45:
                    case 46:
                    case 47:
                    case 48:
                    case 49:
                    case 50:
                    case 51:
                    case 52:
                    case 53:
                    case 54:
                    case 55:
                    case 56:
                    case 57:
                    case 58:
                    case 59:
                    case 60:
                    case 61:
                    case 62:
                    case 63:
                    case 64:
                    case 65:
                    case 66:
                    case 67:
                    case 68:
                    case 69:
                    case 70:
                    case 71:
                    case 72:
                    case 73:
                    case 74:
                    case 75:
                    case 76:
                    case 77:
                    case 78:
                    case 79:
                    case 80:
                    case 81:
                    case 82:
                    case 83:
                    case 84:
                    case 85:
                    case 86:
                    case 87:
                    case 88:
                    case 89:
                    case 90:
                    case 91:
                    case 92:
                    case 93:
                    case 94:
                    case 95:
                    case 97:
                    case 98:
                    case 99:
                    case 100:
                    case 101:
                    case 102:
                    case 103:
                    case 104:
                    case 105:
                    case 106:
                    case 107:
                    case 108:
                    case 109:
                    case 110:
                    case 111:
                    case 112:
                    case 113:
                    case 114:
                    case 115:
                    case 116:
                    case 117:
                    case 118:
                    case 119:
                    case 120:
                    case 121:
                    case 122:
                    case 123:
                    case 124:
                    case 125:
                    case 126:
                    case 161:
                    case 163:
                    case 164:
                    case 165:
                    case 167:
                    case 191:
                    case 196:
                    case 197:
                    case 198:
                    case 199:
                    case 201:
                    case 209:
                    case 214:
                    case 216:
                    case 220:
                    case 223:
                    case 224:
                    case 228:
                    case 229:
                    case 230:
                    case 232:
                    case 233:
                    case 236:
                    case 241:
                    case 242:
                    case 246:
                    case 248:
                    case 249:
                    case 252:
                    case 8364:
                        continue;
                }

                return true;
            }

            // Reaching here means every character was accepted, so the text can use the 7-bit
            // limits.
            return false;
        }

        /// <summary>
        /// Shows an OK-only dialog unless one is already open; a call made while a dialog is shown
        /// is dropped, not queued.
        /// </summary>
        public async static void MessageBoxRT(string Title, string Content)
        {
            if (_MessageDialog == null)
            {
                _MessageDialog = new MessageDialog(Content, Title);

                _MessageDialog.Commands.Add(new UICommand("OK"));
                await _MessageDialog.ShowAsync();
                // Cleared only after the user dismisses the dialog, which lets the next call show
                // a new one.
                _MessageDialog = null;
            }
        }

        public enum EVerificationType
        {
            eVerifyNarrator = 0,
            eVerifySMS = 1,
            eVerifyHaveCode = 2,
        }
    }
}
