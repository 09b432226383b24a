-- Search templates, document where-used and metadata, plants and plant attributes, custom properties.
-- The part, BOM, document and change tables are shared with other files: they are created here
-- only if no earlier file did, with the columns these jobs read.
SET search_path = dbo, public;

-- Search templates (CSearch) and the tables they search.
CREATE TABLE SEARCH_TEMPLATE (
    SEARCH_ID int NOT NULL, FIELD_NAME varchar(100) NOT NULL, TABLE_NAME varchar(100),
    FIELD_CAPTION varchar(255), DATA_TYPE varchar(20), DATA_LENGTH int, IS_REQD int, WRENCH_PROP int,
    LOV_TYPE int, DISPLAY_FIELD_NAME varchar(100), DISPLAY_TABLE_NAME varchar(100), DISPLAY_ORDER varchar(10)
);
CREATE TABLE SEARCH_LOV (
    SEARCH_ID int NOT NULL, FIELD_NAME varchar(100) NOT NULL, LOV_TYPE int, FILTER_FIELD varchar(100),
    DISPLAY_FIELD varchar(255)
);
CREATE TABLE IF NOT EXISTS PROCESS_MASTER (
    PROCESS_ID int PRIMARY KEY, PROCESS varchar(50), PROCESS_DESC varchar(255)
);
CREATE TABLE IF NOT EXISTS SPARE_PART_IND_MASTER (
    SPARE_PART_IND_ID int PRIMARY KEY, SPARE_PART_IND varchar(50), SPARE_PART_IND_DESC varchar(255)
);
ALTER TABLE PART_MASTER ADD COLUMN IF NOT EXISTS WEIGHT decimal(18,3);

-- Documents, their files, links and genealogy.
CREATE TABLE IF NOT EXISTS DOC_INFO_LINKS (
    IDOC_ID int NOT NULL, INT_REV_NO int NOT NULL, X_IDOC_ID int NOT NULL, X_INT_REV_NO int NOT NULL
);
CREATE TABLE IF NOT EXISTS DOC_REF_DOC (
    IDOC_ID int NOT NULL, DOC_INT_REV_NO int, REF_IDOC_ID int NOT NULL, REF_INT_REV_NO int
);
CREATE TABLE IF NOT EXISTS ORDER_DOCUMENTS (
    ORDER_ID int NOT NULL, IDOC_ID int NOT NULL
);
CREATE TABLE DOC_PROPERTIES_DISPLAY (
    FIELD_NAME varchar(100) NOT NULL, FIELD_DESC varchar(255), GROUP_NAME varchar(100),
    DATA_TYPE varchar(20), DATA_SIZE int, IS_LOV int DEFAULT 0, IS_EDITABLE int DEFAULT 1,
    IS_VISIBLE int DEFAULT 1, SEQUENCE int, IS_FOR_CORRESPONDENCE int DEFAULT 0, GROUP_SEQUENCE int
);

-- Where a document is used: project tasks, correspondence, transmittals, minutes, changes.
CREATE TABLE IF NOT EXISTS WBS_DETAILS_REV (
    TASK_ID int NOT NULL, WBS_ID int, TASK_NAME varchar(255), STATUS int DEFAULT 0
);
CREATE TABLE IF NOT EXISTS WBS_OBJECTS_REV (
    TASK_ID int NOT NULL, OBJECT_ID int NOT NULL, OBJECT_TYPE int NOT NULL, LINK_TYPE int DEFAULT 0,
    REVISION_NO int
);
CREATE TABLE IF NOT EXISTS DOC_CORRESPONDENCE (
    CORR_ID int PRIMARY KEY, IDOC_ID int, MAIL_SUBJECT varchar(255), MAIL_TO varchar(255),
    MAIL_FROM varchar(255), MAIL_RECEIPT_DATE datetime, EXPECTED_REPLY_RECEIPT_DATE datetime,
    MAIL_DIRECTION int, HAS_ATTACHMENT int DEFAULT 0, REPLY_REQUIRED int, REPLY_STATUS int,
    REPLAY_EXPECTED_FROM varchar(50), LETTER_DATE datetime, CORR_ISSUE_DATE datetime,
    CORR_RECEIPT_DATE datetime, REPLAY_RECEIPT_DATE datetime, TO_BE_REPLIED_BY varchar(50),
    REPLY_RECEIVED_BY varchar(50)
);
CREATE TABLE IF NOT EXISTS DOC_CORRESPONDENCE_DET (
    CORR_ID int NOT NULL, OBJECT_ID int, OBJECT_REVNO int, PARENT_CORR_ID int, GROUP_CORR_ID int,
    GROUP_CAPTION varchar(255)
);
CREATE TABLE IF NOT EXISTS TRANSMITTAL_MST (
    TRANS_ID int PRIMARY KEY, TRANS_REF_NO varchar(50), TRANS_STATUS int DEFAULT 0,
    TRANS_CATEGORY int DEFAULT 0, PROJECT_ID int, ORDER_ID int, LCS_CODE varchar(20), RELEASED_ON datetime,
    CREATED_ON datetime
);
CREATE TABLE IF NOT EXISTS TRANS_DOC_DET (
    TRANS_ID int NOT NULL, IDOC_ID int NOT NULL, INT_REV_NO int, REV_NO_VALUE varchar(20),
    USER_REV_NO_VALUE varchar(20), RECIVE_BACK_ON datetime, APP_STAT_CODE varchar(20),
    CLIENT_REF varchar(100)
);
CREATE TABLE IF NOT EXISTS ORDER_LCS (
    ORDER_ID int NOT NULL, STATUS_CODE varchar(20) NOT NULL, STATUS_DESC varchar(255),
    ORD_LCS_ID int PRIMARY KEY, REV_SERIES_ID int, ESTIMATED_EFFORT int, TRANS_TYPE_CODE varchar(20)
);
CREATE TABLE IF NOT EXISTS LIFECYCLE_STATUS_MASTER (
    STATUS_CODE varchar(20) PRIMARY KEY, STATUS_DESC varchar(255)
);
CREATE TABLE IF NOT EXISTS MOM_MASTER (
    MOM_ID int PRIMARY KEY, MOM_REF_NO varchar(50), OBJECT_TYPE varchar(20), OBJECT_ID int, OBJECT_REVNO int
);

-- Plants, the objects created in or extended to them, and plant attributes.
-- One column per attribute, named by ATTRIBUTE_MASTER.ATTRIBUTE_NAME.

-- Custom properties: characteristics, their classes, the object types the classes are linked
-- to, the column each characteristic takes in the object type's values table, and the values.
-- One column per characteristic, named by CUSTOM_OBJECT_TYPE_CHAR_LINK.FIELD_NAME.
CREATE TABLE IF NOT EXISTS CUSTOM_OBJECT_CHAR_DETAILS (
    OBJECT_ID int NOT NULL, OBJECT_TYPE int NOT NULL, CHAR_1 varchar(255), CHAR_2 varchar(255),
    CHAR_3 varchar(255)
);

-- The characteristics of the classes linked to an object type (its genealogy key and object
-- type), one row each, with an empty CHAR_VALUE for the caller to fill from the values table.
CREATE FUNCTION GET_CUSTOM_CHAR_DETAILS(p_obj_type_id int, p_obj_type int, p_login varchar)
RETURNS TABLE (
    OBJ_TYPE_ID int, OBJ_TYPE int, CLASS_ID int, CHAR_ID int, CHAR_NAME varchar, FIELD_NAME varchar, TABLE_ID int,
    DATA_TYPE int, FIELD_SIZE int, DECIMAL_SIZE int, LOV_TYPE int, DEFAULT_VALUE varchar, CHAR_VALUE varchar,
    IS_MANDATORY int, CAN_VIEW int, IS_OBSOLETE int
) AS $$
    SELECT CL.OBJ_TYPE_ID, CL.OBJ_TYPE, CL.CLASS_ID, CM.CHAR_ID, CM.CHAR_NAME, COALESCE(COT.FIELD_NAME, CM.FIELD_NAME),
           CM.TABLE_ID, CM.DATA_TYPE, CM.FIELD_SIZE, CM.DECIMAL_SIZE, CM.LOV_TYPE, CM.DEFAULT_VALUE, NULL::varchar,
           CM.IS_MANDATORY, 1, CLC.IS_OBSOLETE
    FROM CUSTOM_OBJ_TYPE_CLASS_LINK CL
    INNER JOIN CUSTOM_CLASS_CHAR_MSTR CLC ON CLC.CLASS_ID = CL.CLASS_ID
    INNER JOIN CUSTOM_CHAR_MSTR CM ON CM.CHAR_ID = CLC.CHAR_ID
    LEFT JOIN CUSTOM_OBJECT_TYPE_CHAR_LINK COT ON COT.CHAR_ID = CM.CHAR_ID AND COT.OBJECT_TYPE = CL.FIELD_OBJECT_TYPE
    WHERE CL.OBJ_TYPE_ID = p_obj_type_id AND CL.OBJ_TYPE = p_obj_type
    ORDER BY CM.CHAR_ID
$$ LANGUAGE sql;
