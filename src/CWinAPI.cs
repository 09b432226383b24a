/*
 * Wraps the shell FindExecutable call to test whether a file exists and has an associated
 * application that can open it.
 */
#region "Namespace Imports"

using System;
using System.IO;
using System.Text;
using System.Runtime.InteropServices;

#endregion

#region "WBizLogics - CWinAPI - Class"

namespace WBizLogics
{
    public class CWinAPI
    {
        #region "External DLL declaration"

        /// <summary>
        /// Fills lpResult with the path of the executable associated with lpFile.
        /// </summary>
        [DllImport("shell32.dll", EntryPoint = "FindExecutable")]
        public static extern long FindExecutableA(string lpFile, string lpDirectory, StringBuilder lpResult);

        #endregion

        #region "Application Interaction Methods"

        /// <summary>
        /// Returns Empty when the file does not exist and Success when the shell writes an
        /// associated executable into the buffer. It returns Error when the buffer stays empty or a
        /// call throws, and sets rsErr only in the throw case.
        /// </summary>
        public CEnum.ReturnCodes NativeApplication_Exists(string sFullFileName, ref string rsErr)
        {
            CEnum.ReturnCodes rvCode = CEnum.ReturnCodes.Error;

            Int64 lResult = 0;
            StringBuilder sbResult = new StringBuilder(1024);

            try
            {
                rvCode = (File.Exists(sFullFileName)) ? CEnum.ReturnCodes.Success : CEnum.ReturnCodes.Empty;
                if (rvCode == CEnum.ReturnCodes.Success)
                {
                    lResult = FindExecutableA(sFullFileName, string.Empty, sbResult);
                    rvCode = (sbResult.ToString() == "") ? CEnum.ReturnCodes.Error : CEnum.ReturnCodes.Success;
                }
            }
            catch (Exception ex)
            {
                rvCode = CEnum.ReturnCodes.Error;
                rsErr = ex.Message;
            }
            finally
            {
                sbResult = null;
            }

            return rvCode;
        }

        #endregion
    }
}

#endregion
