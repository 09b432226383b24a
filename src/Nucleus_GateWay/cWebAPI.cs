using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using WBizLogics;

namespace Nucleus_GateWay
{
    /// <summary>
    /// Client of the product's web service: posts a request as JSON to a path under the base
    /// address ("Web API URL" in section OPTIONS of EPCSysConfig.XML in the caller's application
    /// folder) and reads the JSON answer back.
    /// </summary>
    public class cWebAPI
    {
        private readonly string msBaseAddress = string.Empty;

        public cWebAPI(ref Shared.Tools roTools)
        {
            string sErr = string.Empty;
            CConfigManager.ReadData("OPTIONS", "Web API URL", ref msBaseAddress, Path.Combine(roTools.ApplicationPath, CConfigConstants.CONFIG_FILE_NAME_SERVER), ref sErr);
        }

        public TResp Post<TReq, TResp>(string vsRelativeUrl, TReq voRequest)
        {
            using (WebClient oClient = new WebClient { Encoding = Encoding.UTF8 })
            {
                oClient.Headers[HttpRequestHeader.ContentType] = "application/json";
                return JsonConvert.DeserializeObject<TResp>(oClient.UploadString(msBaseAddress.TrimEnd('/') + "/" + vsRelativeUrl, JsonConvert.SerializeObject(voRequest)));
            }
        }

        /// <summary>One table with a column per property of the list's rows, typed from the first value given.</summary>
        public DataSet ConvertDataListToDataSet(JArray voDataList)
        {
            DataSet oDs = new DataSet();
            DataTable oTable = oDs.Tables.Add();
            HashSet<string> oUntyped = new HashSet<string>();
            voDataList = voDataList ?? new JArray();
            foreach (JObject oItem in voDataList)
                foreach (JProperty oProperty in oItem.Properties())
                    if (!oTable.Columns.Contains(oProperty.Name) || (oUntyped.Contains(oProperty.Name) && oProperty.Value.Type != JTokenType.Null))
                    {
                        if (!oTable.Columns.Contains(oProperty.Name)) oTable.Columns.Add(oProperty.Name);
                        JTokenType eType = oProperty.Value.Type;
                        oTable.Columns[oProperty.Name].DataType = eType == JTokenType.Integer ? typeof(int) : eType == JTokenType.Float ? typeof(double)
                            : eType == JTokenType.Boolean ? typeof(bool) : eType == JTokenType.Date ? typeof(DateTime) : typeof(string);
                        if (eType == JTokenType.Null) oUntyped.Add(oProperty.Name); else oUntyped.Remove(oProperty.Name);
                    }
            foreach (JObject oItem in voDataList)
            {
                DataRow oRow = oTable.NewRow();
                foreach (JProperty oProperty in oItem.Properties())
                    oRow[oProperty.Name] = oProperty.Value.Type == JTokenType.Null ? DBNull.Value : oProperty.Value.ToObject(oTable.Columns[oProperty.Name].DataType);
                oTable.Rows.Add(oRow);
            }
            return oDs;
        }
    }
}
