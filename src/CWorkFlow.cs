/*
 * Checks whether a workflow routing is on hold by calling the database function WF_ISHELD through
 * a Shared.Tools instance. The constructor leaves the tools null, so OTools must be assigned
 * before isHeld runs, since isHeld reaches both the database and its messages through it.
 */
using System;
using System.Data;

namespace WBizLogics
{
public class CWorkFlow
    {
        #region "Variables"

        private Shared.Tools oTools = null;

        #endregion

        #region "Constructor / Destructor"

        public CWorkFlow()
        {

		}

        #endregion

        #region "Public Methods"

        public Shared.Tools OTools
        {
            get { return oTools; }
            set { oTools = value; }
        }

        public int GetOutboxCount(string sLoginName)
        {
            return 0;

        }

        #endregion

        #region "Workflow Database Methods"
    
        /// <summary>
        /// Returns 1 and sets bHeld, plus sHeldBy when held, or returns -1 with rsErr set. A
        /// non-blank function result means held and is itself the holder's value; sHeldBy is left
        /// unchanged when the routing is not held.
        /// </summary>
        public int isHeld(int iRoutId, ref bool bHeld, ref string sHeldBy, ref string rsErr)
        {
            int iRet = 1;
            string[] sSQL = new string[1];

            DataSet oDS = new DataSet();

            // Ids below 1 are rejected before any query, with a fixed message.
            if (iRoutId < 1)
            {
                iRet = -1;
                rsErr = OTools.GetMessage(WMsg.MsgManager.GetMessage("M_6891"), 2222402, true);
                goto Exit;
            }

            try
            {
                // get the hold status of this routing
                sSQL[0] = "*,select dbo.WF_ISHELD(" + iRoutId + ")";
                iRet = OTools.GetData(OTools.Native, sSQL, ref oDS, ref rsErr);

                if (iRet != 1 || oDS == null || oDS.Tables.Count < 1 || oDS.Tables[0].Rows.Count < 1)
                {
                    iRet = -1;
                    // A GetData error message is kept. The generic message is used only when none
                    // was given, as with an empty result.
                    if (rsErr == "")
                    {
                        rsErr = OTools.GetMessage(WMsg.MsgManager.GetMessage("M_5693"), 2222403, true);
                    }
                    goto Exit;
                }

                if (oDS.Tables[0].Rows[0][0].ToString().Trim() == "")
                {
                    bHeld = false;
                }
                else
                {
                    bHeld = true;

                    if (oDS.Tables[0].Rows[0][0].ToString().Trim() != "")
                    {
                        sHeldBy = oDS.Tables[0].Rows[0][0].ToString().Trim();
                    }
                    else
                    {
                        sHeldBy = "";
                    }
                }
            }
            catch (Exception ex)
            {
                iRet = -1;
                rsErr = ex.Message;

                // A failure while logging is swallowed, so the original error still reaches the
                // caller through rsErr.
                try
                {
                    OTools.ErrorLog(ex.ToString(), ex.Message, "", "cWorkFlows", "Workflow");
                }
                catch { }
            }

        Exit:
            return iRet;
        }

        #endregion

    }
}
