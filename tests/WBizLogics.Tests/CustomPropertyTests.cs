/*
 * Tests custom property reads, mandatory-field checks, mail field mapping and SelectDistinct
 * against database rows inserted by the test. A change-request genealogy is linked to a class
 * holding two characteristics: a mandatory cost centre and an optional priority with a default
 * value. A second class gives mail a third characteristic. One change request has its cost centre
 * and the other lacks it. The same CCustomProperties instance, built on the session's tools,
 * serves every call, and the DataSet from the first read is filled again by the second.
 */
using System.Data;
using System.Linq;
using Xunit;

namespace WBizLogics.Tests
{
    public class CustomPropertyTests
    {
        /// <summary>
        /// Object type argument passed to every change-request call below.
        /// </summary>
        private const int ChangeRequest = (int)Shared.Enumerators.Objects.Change;

        [Fact]
        public void CustomValuesAreReadAndMandatoryOnesChecked()
        {
            Shared.Tools oTools = Session.Start();
            // Change requests (genealogy key 13410) carry a mandatory cost centre in CHAR_1 and a
            // priority in CHAR_2, kept in a second values table id; CR 13172 lacks its cost centre.
            Session.Sql("INSERT INTO GENEALOGY (GENO_KEY, OBJECT, LEVEL_NUMBER, GENEALOGY_STRING) VALUES (13410, 3, -1, N'CHANGE REQUEST')",
                "INSERT INTO CUSTOM_CHAR_MSTR (CHAR_ID, CHAR_NAME, FIELD_NAME, TABLE_ID, DATA_TYPE, IS_MANDATORY, DEFAULT_VALUE) VALUES " +
                "(13001, N'Cost centre', N'CHAR_1', 1, 1, 1, NULL), (13002, N'Priority', N'CHAR_2', 2, 1, 0, N'Normal'), (13003, N'Mail reference', N'CHAR_3', 1, 1, 0, NULL)",
                "INSERT INTO CUSTOM_CLASS_CHAR_MSTR (CLASS_ID, CHAR_ID, IS_OBSOLETE) VALUES (13060, 13001, 0), (13060, 13002, 0), (13061, 13003, 0)",
                "INSERT INTO CUSTOM_OBJ_TYPE_CLASS_LINK (OBJ_TYPE, OBJ_TYPE_ID, CLASS_ID, FIELD_OBJECT_TYPE) VALUES (3, 13410, 13060, 3), (10, 13411, 13061, 9)",
                "INSERT INTO CUSTOM_OBJECT_TYPE_CHAR_LINK (CHAR_ID, OBJECT_TYPE, FIELD_NAME) VALUES (13001, 3, N'CHAR_1'), (13002, 3, N'CHAR_2'), (13003, 9, N'CHAR_3')",
                "INSERT INTO CR_MST (CR_ID, CR_REF_NO) VALUES (13171, N'CR-S13A'), (13172, N'CR-S13B')",
                "INSERT INTO CUSTOM_OBJECT_CHAR_DETAILS (OBJECT_ID, OBJECT_TYPE, CHAR_1, CHAR_2) VALUES (13171, 3, N'CC-100', NULL), (13172, 3, NULL, N'High')");
            // Takes the session's tools by reference; every query below runs through them.
            CCustomProperties oCustom = new CCustomProperties(ref oTools);
            string sErr = "";

            DataSet oDs = new DataSet();
            // Only the characteristics of class 13060 come back, in field order, and a null value
            // reads as an empty string.
            Assert.True(oCustom.GetCustomCharValues(13410, 13171, ChangeRequest, ref oDs, 1, 1, true, ref sErr) == 1, sErr);
            Assert.Equal(new[] { "CHAR_1=CC-100", "CHAR_2=" }, oDs.Tables[0].Rows.Cast<DataRow>().Select(r => r["FIELD_NAME"] + "=" + r["CHAR_VALUE"]).ToArray());
            // Read again into the same set: an empty value takes its default.
            Assert.Equal(1, oCustom.GetCustomCharValues(13410, 13171, ChangeRequest, ref oDs, 1, 1, true, ref sErr));
            // On the second read into the same DataSet, the empty CHAR_2 picks up its default
            // value, Normal.
            Assert.Equal("Normal", oDs.Tables[0].Select("FIELD_NAME = 'CHAR_2'")[0]["CHAR_VALUE"]);
            Assert.Equal(1, oCustom.CheckMandatoryEntered(oDs, ref sErr));

            string sMsg = "";
            // CR 13171 has CC-100 in its mandatory CHAR_1, so it passes; CR 13172 has NULL there,
            // so it fails with the fixed message.
            Assert.Equal(1, oCustom.CheckMandatoryCustomProperties(13171, ChangeRequest, ref sMsg));
            Assert.Equal(-1, oCustom.CheckMandatoryCustomProperties(13172, ChangeRequest, ref sMsg));
            Assert.Equal("Mandatory custom properties are not entered.", sMsg);
            // An object type without a genealogy root says so.
            sMsg = "";
            // Orders has no genealogy row here; the check fails with -1 and a non-empty message
            // instead of passing.
            Assert.Equal(-1, oCustom.CheckMandatoryCustomProperties(1, (int)Shared.Enumerators.Objects.Orders, ref sMsg));
            Assert.NotEqual("", sMsg);

            // Mail custom properties are mapped as correspondence fields.
            oCustom.UpdateMailMappingTable((int)Shared.Enumerators.Objects.Mail);
            // Only CHAR_3, linked to object type 9, is mapped for mail, with its display name, the
            // details table and the alias COCD.
            Assert.Equal(new[] { "CHAR_3|Mail reference|CUSTOM_OBJECT_CHAR_DETAILS|COCD" }, Session.Query("SELECT FIELD_NAME, FIELD_NAME_DISPLAY, TABLE_NAME, TABLE_NAME_ALIAS FROM MAPPING_MASTER WHERE OBJECT_TYPE = 9")
                .Rows.Cast<DataRow>().Select(r => r[0] + "|" + r[1] + "|" + r[2] + "|" + r[3]).ToArray());

            // Each row now appears twice, so SelectDistinct must drop the copies and keep the
            // first-seen order, 13001 then 13002.
            DataTable oTwice = oDs.Tables[0].Copy();
            foreach (DataRow oRow in oDs.Tables[0].Rows)
                oTwice.ImportRow(oRow);
            Assert.Equal(new object[] { 13001, 13002 }, CCustomProperties.SelectDistinct(oTwice, "CHAR_ID").Rows.Cast<DataRow>().Select(r => r["CHAR_ID"]).ToArray());
        }
    }
}
