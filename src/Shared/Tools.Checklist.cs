using System;
using System.Collections.Generic;
using Nucleus_GateWay.Utilities;

namespace Shared
{
    public partial class Tools
    {
        /// <summary>The web-service session token; Relogin renews it.</summary>
        public string sToken = string.Empty;

        /// <summary>The number in the text, or 0.</summary>
        public int ConvertToInt(string vsValue)
        {
            int iValue;
            return int.TryParse(vsValue, out iValue) ? iValue : 0;
        }

        /// <summary>Signs the login in at the web service and keeps the token it gives (also in rsSession); 1 on success.</summary>
        public int Relogin(ref string rsSession)
        {
            try
            {
                Tools oTools = this;
                DataRequest oRequest = new DataRequest { objectProperties = new List<ObjectProperty> { new ObjectProperty { PROPERTY = "LOGIN_NAME", PROPERTY_VALUE = LoginName } } };
                ProcessResponse oResponse = new Nucleus_GateWay.cWebAPI(ref oTools).Post<DataRequest, ProcessResponse>("user/Login", oRequest);
                if (oResponse == null || string.IsNullOrEmpty(oResponse.Token)) return -1;
                rsSession = sToken = oResponse.Token;
                return 1;
            }
            catch (Exception)
            {
                return -1;
            }
        }
    }
}
