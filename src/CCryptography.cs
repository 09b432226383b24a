using System;
using System.Security.Cryptography;
using System.IO;
using System.Text;

//We need to include CEnum through CProject Reference!

namespace WBizLogics
{
	/// <summary>
	/// DEPRECATED!! SEE ORIGINAL VERSIONS IN SHARED PROJECT
	/// DESC: This source is meant to be an example of how to use CryptoStream
	/// in this namespace to encrypt and decrypt different data types.
	/// 
	/// This handles symmetric encryption and decryption of TEXT 
	/// only. But it can be expanded to other formats. THE MAIN THINGS YOU
	/// NEED TO SET ARE:
	/// 
	/// 1) Mix the "vsIN" String with bytes or another string to
	/// make it more cryptographically secure
	/// 
	/// 2) Encyrption algorygm "RijndaelManaged" can be any one of the 
	/// following:
	///	    - DESCryptoServiceProvider
	///     - RC2CryptoServiceProvider
	///     - RijndaelManaged
	///     - TripleDESCryptoServiceProvider
	/// 
	/// 3) PaddingMode options are:
	///     - ANSIX923
	///     - ISO10126
	///     - None
	///     - PKCS7
	///     - Zeros
	/// </summary>
	public class CCryptography
	{
        /// <summary>
        /// All members are static, so an instance carries no state and is never needed to call
        /// them.
        /// </summary>
        public CCryptography() { }

	    #region ENCRYPT TEXT (Strings)

        /// <summary>
        /// Use this to encrypt a string without a user defined Key/Password. DEPRECATED!! SEE ORIGINAL VERSIONS IN SHARED PROJECT
        /// </summary>
        /// <param name="vsIn">This is the original string-data being passed in</param>
        /// <param name="rsOut">On success this returns the encrypted string-data</param>
        /// <param name="rsErr">On error this contains the error</param>
        /// <returns></returns>
		public static CEnum.ReturnCodes Encrypt_String(string vsIn, ref string rsOut, ref string rsErr)
		{
			// r stays Error unless the try block runs to the end; the catch jumps past the Success
			// assignment.
			CEnum.ReturnCodes r = CEnum.ReturnCodes.Error;
            string sPassword = string.Empty;

            sPassword = "<ENCRYPTION_PASSWORD>";

			try
			{
				RijndaelManaged oRij = new RijndaelManaged();
				// Zeros padding fills the last 16-byte block with zero bytes, so the decrypt side
				// must also use Zeros and strip the trailing '\0' characters. For example, "abc"
				// in UTF-16 is 6 bytes, which pads to 16 bytes with 10 zeros.
				oRij.Padding = PaddingMode.Zeros;
				//To increase security add more bytes
				Byte[] bIn = System.Text.UnicodeEncoding.Unicode.GetBytes(vsIn);
				// The salt is the ASCII digits of the password length. A 12-character password
				// gives the two salt bytes of "12".
				Byte[] bSalt = System.Text.ASCIIEncoding.ASCII.GetBytes(sPassword.Length.ToString());
				PasswordDeriveBytes oPass = new PasswordDeriveBytes(sPassword, bSalt);

				// The first GetBytes call yields the 32-byte key and the next yields the 16-byte
				// IV, from the same stream. Decryption must draw them in the same order, with the
				// same password and salt, or the output will not match.
				ICryptoTransform oTrans = oRij.CreateEncryptor(oPass.GetBytes(32), oPass.GetBytes(16));
				MemoryStream oMS = new MemoryStream();
				CryptoStream oCS = new CryptoStream(oMS, oTrans, CryptoStreamMode.Write);

				oCS.Write(bIn, 0, bIn.Length);
				// FlushFinalBlock writes the padded last block into oMS. ToArray must come after
				// it, or the final block is missing.
				oCS.FlushFinalBlock();

				//This is your encrypted byte array
				Byte[] bOut = oMS.ToArray();
				oMS.Close();
				oCS.Close();

				//Optionally you can change your byte array to a base64 string
				String sEncOut = System.Convert.ToBase64String(bOut);

				//If you do the above you can send it back as a string
				rsOut = sEncOut;
			}
			catch(Exception err)
			{
				// On any failure, including a null vsIn, rsOut is left untouched and Error is
				// returned.
				rsErr = err.Message;
				goto EndFunction;
			}

			r = CEnum.ReturnCodes.Success;
			EndFunction:
			return r;
		}

        /// <summary>
        /// Use this to encrypt a string with a user defined Key/Password. DEPRECATED!! SEE ORIGINAL VERSIONS IN SHARED PROJECT
        /// </summary>
        /// <param name="vsIn">This is the original string-data being passed in</param>
        /// <param name="rsOut">On success this returns the encrypted string-data</param>
        /// <param name="rsErr">On error this contains the error</param>
        /// <returns></returns>
        public static CEnum.ReturnCodes Encrypt_String(string vsIn, string vsPassword, ref string rsOut, ref string rsErr)
		{
			CEnum.ReturnCodes r = CEnum.ReturnCodes.Error;
			try
			{
				RijndaelManaged oRij = new RijndaelManaged();
				oRij.Padding = PaddingMode.Zeros;
				//To increase security add more bytes
				Byte[] bIn = System.Text.UnicodeEncoding.Unicode.GetBytes(vsIn);
                // A null vsPassword throws here; the catch reports it and the method returns
                // Error.
                Byte[] bSalt = System.Text.ASCIIEncoding.ASCII.GetBytes(vsPassword.Length.ToString());
                PasswordDeriveBytes oPass = new PasswordDeriveBytes(vsPassword, bSalt);

				ICryptoTransform oTrans = oRij.CreateEncryptor(oPass.GetBytes(32), oPass.GetBytes(16));
				MemoryStream oMS = new MemoryStream();
				CryptoStream oCS = new CryptoStream(oMS, oTrans, CryptoStreamMode.Write);

				oCS.Write(bIn, 0, bIn.Length);
				oCS.FlushFinalBlock();

				//This is your encrypted byte array
				Byte[] bOut = oMS.ToArray();
				oMS.Close();
				oCS.Close();

				//Optionally you can change your byte array to a base64 string
				String sEncOut = System.Convert.ToBase64String(bOut);

				//If you do the above you can send it back as a string
				rsOut = sEncOut;
			}
			catch(Exception err)
			{
				rsErr = err.Message;
				goto EndFunction;
			}

			r = CEnum.ReturnCodes.Success;
			EndFunction:
			return r;
		}
	    #endregion

        #region DECRYPT TEXT (Strings)

        /// <summary>
        /// Use this to decrypt a string without a user defined Key/Password. DEPRECATED!! SEE ORIGINAL VERSIONS IN SHARED PROJECT
        /// </summary>
        /// <param name="vsIn">This is the original string-data being passed in</param>
        /// <param name="rsOut">On success this returns the decrypted string-data</param>
        /// <param name="rsErr">On error this contains the error</param>
        /// <returns></returns>
		public static CEnum.ReturnCodes Decrypt_String(string vsIn, ref string rsOut, ref string rsErr)
		{
			CEnum.ReturnCodes r = CEnum.ReturnCodes.Error;
            string sPassword = string.Empty;

            sPassword = "<ENCRYPTION_PASSWORD>";

			try
			{
				RijndaelManaged oRij = new RijndaelManaged();
				oRij.Padding = PaddingMode.Zeros;
				
				//Again "increase security" so change the byte array accordingly
				Byte[] bIn = System.Convert.FromBase64String(vsIn);
				Byte[] bSalt = System.Text.ASCIIEncoding.ASCII.GetBytes(sPassword.Length.ToString());
				PasswordDeriveBytes oPass = new PasswordDeriveBytes(sPassword, bSalt);

				ICryptoTransform oTrans = oRij.CreateDecryptor(oPass.GetBytes(32), oPass.GetBytes(16));
				MemoryStream oMS = new MemoryStream(bIn);
				CryptoStream oCS = new CryptoStream(oMS, oTrans, CryptoStreamMode.Read);

				// Padding only adds bytes, so the ciphertext length is enough room for the
				// plaintext.
				Byte[] bOut = new Byte[bIn.Length];
				int iRead = oCS.Read(bOut, 0, bOut.Length);

				oMS.Close();
				oCS.Close();
                
				//You will want to encode it back into your string data type
				String sEncOut = System.Text.UnicodeEncoding.Unicode.GetString(bOut, 0, iRead);
				// Each pair of zero padding bytes decodes to one '\0' character. The "abc" example
				// comes back as "abc" plus five '\0', which this trims.
				rsOut = sEncOut.TrimEnd('\0');
			}
			catch(Exception err)
			{
				rsErr = err.Message;
				goto EndFunction;
			}

			r = CEnum.ReturnCodes.Success;
			EndFunction:
			return r;
		}

        /// <summary>
        /// Use this to decrypt a string with a user defined Key/Password. DEPRECATED!! SEE ORIGINAL VERSIONS IN SHARED PROJECT
        /// </summary>
        /// <param name="vsIn">This is the original string-data being passed in</param>
        /// <param name="rsOut">On success this returns the decrypted string-data</param>
        /// <param name="rsErr">On error this contains the error</param>
        /// <returns></returns>
		public static CEnum.ReturnCodes Decrypt_String(string vsIn, string vsPassword, ref string rsOut, ref string rsErr)
		{
			CEnum.ReturnCodes r = CEnum.ReturnCodes.Error;
			try
			{
				RijndaelManaged oRij = new RijndaelManaged();
				oRij.Padding = PaddingMode.Zeros;
				
				//Again "increase security" so change the byte array accordingly
				Byte[] bIn = System.Convert.FromBase64String(vsIn);
				// The salt and the key/IV order must match the Encrypt_String overload that takes
				// the same password.
				Byte[] bSalt = System.Text.ASCIIEncoding.ASCII.GetBytes(vsPassword.Length.ToString());
                PasswordDeriveBytes oPass = new PasswordDeriveBytes(vsPassword, bSalt);

				ICryptoTransform oTrans = oRij.CreateDecryptor(oPass.GetBytes(32), oPass.GetBytes(16));
				MemoryStream oMS = new MemoryStream(bIn);
				CryptoStream oCS = new CryptoStream(oMS, oTrans, CryptoStreamMode.Read);

				Byte[] bOut = new Byte[bIn.Length];
				int iRead = oCS.Read(bOut, 0, bOut.Length);

				oMS.Close();
				oCS.Close();
                
				//You will want to encode it back into your string data type
				String sEncOut = System.Text.UnicodeEncoding.Unicode.GetString(bOut, 0, iRead);
				rsOut = sEncOut.TrimEnd('\0');
			}
			catch(Exception err)
			{
				rsErr = err.Message;
				goto EndFunction;
			}

			r = CEnum.ReturnCodes.Success;
			EndFunction:
			return r;
        }
        #endregion
    }
}
