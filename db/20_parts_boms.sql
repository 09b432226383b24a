SET search_path = dbo, public;
-- Parts, part revisions, documents links, plants/attributes, BOMs (headers, lines, redlines),
-- accessories/substitutes, change requests/notices, workflow extras and reference masters that
-- the part/BOM/change-management code uses, with the procedures it calls.

-- ===== Parts =====

-- Parts. Ids come from SYS_COUNTERS.NEXT_PART_ID; dates are written as 'yyyy/MM/dd HH:mm' strings.
CREATE TABLE PART_MASTER (
    PART_ID int PRIMARY KEY, APPROVED_BY varchar(50), APPROVED_ON datetime, CLBTR_PART_NO varchar(100),
    COMMENT_ON_CURRENT_STATUS varchar(1000), COST numeric(18,4), CREATED_ON datetime,
    DIM_VALUE_1 varchar(100), DIM_VALUE_2 varchar(100), DIM_VALUE_3 varchar(100), DIM_VALUE_4 varchar(100),
    DIM_VALUE_5 varchar(100), DIM_VALUE_6 varchar(100), DIM_VALUE_7 varchar(100), DIM_VALUE_8 varchar(100),
    DIM_VALUE_9 varchar(100), EFFECTIVE_DATE datetime, END_OF_LIFE datetime, GENO_KEY int,
    HAS_DOCUMENTS int DEFAULT 0, IMAGE_ID int, INT_REV_NO int DEFAULT 0, INT_REV_NO_INDEX int DEFAULT 0,
    INT_VER_NO int DEFAULT 0, IS_APPROVAL_REQD int DEFAULT 0, IS_ASSEMBLY int DEFAULT 0,
    IS_ASSEMBLY_DRIVEN int DEFAULT 0, IS_CIR_REF_REQD int DEFAULT 0, IS_CONFIGURABLE int DEFAULT 0,
    IS_DELETED int DEFAULT 0, IS_DESIGN_DRIVEN int DEFAULT 0, IS_UNDER_REV int DEFAULT 0,
    IS_WF_REQD int DEFAULT 0, LAST_EDITED_BY varchar(50), LAST_EDITED_ON datetime,
    MANUFACTURER_PART_NO varchar(100), OBSOLETED_BY varchar(50), OBSOLETED_ON datetime,
    OLD_PART_NO varchar(100), PART_DESC varchar(1000), PART_LONG_DESC text, PART_NO varchar(100),
    PART_ORIGIN int, PART_STATUS int DEFAULT 0, PART_TYPE_ID int, REJECTED_BY varchar(50),
    REJECTED_ON datetime, RELEASED_BY varchar(50), RELEASED_ON datetime, REVISED_BY varchar(50),
    REVISED_ON datetime, REVOKED_BY varchar(50), REVOKED_ON datetime, REV_SERIES_ID int, SHAPE_ID int,
    SOURCE_ID int, SRV_ID int, UNIT_WEIGHT numeric(18,4), UOM_CODE varchar(50), VALID_FROM datetime,
    WEIGHT_UOM varchar(50), WORK_FLOW_TEAM_ID int, CREATED_BY varchar(50)
);
CREATE TABLE PART_TYPE_MASTER (
    PART_TYPE_ID int PRIMARY KEY, IS_ASSEMBLY int DEFAULT 0, PART_TYPE_CODE varchar(50),
    PART_TYPE_DESC varchar(255)
);
CREATE TABLE SOURCE_MASTER (
    SOURCE_ID int PRIMARY KEY, SOURCE_NAME varchar(255), SOURCE_CODE varchar(50), SOURCE_DESC varchar(255)
);
CREATE TABLE SHAPE_MASTER (
    SHAPE_ID int PRIMARY KEY, SHAPE_CODE varchar(50), UOM_CODE varchar(50), FORMULA varchar(1000),
    CONSTANT1 int, CONSTANT2 int, CONSTANT3 int, CONSTANT4 int, CONSTANT5 int, CONSTANT6 int, CONSTANT7 int,
    CONSTANT8 int, CONSTANT9 int, SHAPE_DESC varchar(255)
);
CREATE TABLE CONVERSION_TYPE_MASTER (
    CON_FORMULA varchar(1000), CON_ID int, CON_TYPE varchar(50), CON_UOM varchar(50), SHAPE_ID int
);
CREATE TABLE PART_UOM_CONV_FACTOR (
    CONV_TYPE_DETAILS varchar(50), CON_FACT numeric(18,4), CON_ID int, CON_TYPE varchar(50),
    CON_UOM varchar(50), PART_ID int
);
CREATE TABLE UOM_MSTR (
    UOM_CODE varchar(50) PRIMARY KEY, UOM varchar(50), UOM_DESC varchar(255)
);
CREATE TABLE PART_SOURCE_VENDOR_DETAILS (
    PART_ID int, PRIORITY int, VENDOR_CODE varchar(50), VENDOR_REMARKS varchar(1000)
);
CREATE TABLE VENDOR_HDR_MST (
    VENDOR_CODE varchar(50) PRIMARY KEY, VENDOR_NAME varchar(255)
);
CREATE TABLE RECENT_PART_ACCESS_LIST (
    LOGIN_NAME varchar(50), PART_ID int
);
-- Configuration tables: one row each (seeded at the end of this file).
CREATE TABLE CONFIG_PART (
    INCREASE_PART_REV_NO_ON_BOM_REV int, REL_PART_ON_DOC_REL int, REV_SERIES_ID int,
    REV_PART_ON_BOM_REV varchar(50)
);

-- ===== Part revisions and revision series =====

CREATE TABLE PART_MASTER_REV (
    APPROVED_BY varchar(50), APPROVED_ON datetime, CLBTR_PART_NO varchar(100),
    COMMENT_ON_CURRENT_STATUS varchar(1000), COST numeric(18,4), CREATED_ON datetime,
    DIM_VALUE_1 varchar(100), DIM_VALUE_2 varchar(100), DIM_VALUE_3 varchar(100), DIM_VALUE_4 varchar(100),
    DIM_VALUE_5 varchar(100), DIM_VALUE_6 varchar(100), DIM_VALUE_7 varchar(100), DIM_VALUE_8 varchar(100),
    DIM_VALUE_9 varchar(100), END_OF_LIFE datetime, GENO_KEY int, IMAGE_ID int, INT_REV_NO int DEFAULT 0,
    INT_REV_NO_INDEX int DEFAULT 0, IS_APPROVAL_REQD int DEFAULT 0, IS_ASSEMBLY int DEFAULT 0,
    IS_ASSEMBLY_DRIVEN int DEFAULT 0, IS_CIR_REF_REQD int DEFAULT 0, IS_CONFIGURABLE int DEFAULT 0,
    IS_DESIGN_DRIVEN int DEFAULT 0, IS_WF_REQD int DEFAULT 0, LAST_EDITED_BY varchar(50),
    LAST_EDITED_ON datetime, MANUFACTURER_PART_NO varchar(100), OBSOLETED_BY varchar(50),
    OBSOLETED_ON datetime, OLD_PART_NO varchar(100), PART_DESC varchar(1000), PART_ID int,
    PART_LONG_DESC text, PART_NO varchar(100), PART_STATUS int DEFAULT 0, PART_TYPE_ID int,
    REJECTED_BY varchar(50), REJECTED_ON datetime, RELEASED_BY varchar(50), RELEASED_ON datetime,
    REVISED_BY varchar(50), REVISED_ON datetime, REVOKED_BY varchar(50), REVOKED_ON datetime,
    REV_SERIES_ID int, SHAPE_ID int, SOURCE_ID int, SRV_ID int, UNIT_WEIGHT numeric(18,4),
    UOM_CODE varchar(50), VALID_FROM datetime, WEIGHT_UOM varchar(50), WORK_FLOW_TEAM_ID int,
    CREATED_BY varchar(50)
);
CREATE TABLE REV_SERIES_HDR_MST (
    REV_SERIES_ID int PRIMARY KEY, DESCR varchar(1000), INTERNAL_REV_NO int, REV_SERIES varchar(50),
    REV_SERIES_DESCR varchar(1000), REV_SERIES_DESC varchar(100)
);
CREATE TABLE REV_SERIES_DTL_MSTR (
    EXTERNAL_REV_NO varchar(50), EXTERNAL_REV_NO_MINOR varchar(50), INTERNAL_REV_NO int, REV_SERIES_ID int
);

-- ===== Genealogies and document links =====

CREATE TABLE GENEALOGY (
    GENO_KEY int PRIMARY KEY, GENEALOGY_STRING varchar(1000), GEN_STR_DISP_STYLE_CODE varchar(50),
    LEVEL_NUMBER int, OBJECT_CATEGORY int, PARENT_GENO_KEY int DEFAULT 0, OBJECT int
);
CREATE TABLE DP_LEVEL_PART (
    CAN_CHANGE_NUM_LOGIC int, GENO_KEY int, IS_APPROVAL_REQD int DEFAULT 0, IS_ASSEMBLY_DRIVEN int DEFAULT 0,
    IS_CIR_REF_REQD int DEFAULT 0, IS_CONFIGURABLE int DEFAULT 0, IS_DESIGN_DRIVEN int DEFAULT 0,
    IS_WF_REQD int DEFAULT 0, PART_DESC varchar(1000), PART_LENGTH int, PART_LONG_DESC text,
    PART_NUM_TMPL_ID int, PART_TYPE_ID int, REVISION_SERIES_ID int, UOM_CODE varchar(50),
    WORK_FLOW_TEAM_ID int
);
CREATE TABLE DP_LEVEL_DOC (
    GENO_KEY int, TRANSMITTAL_NEEDED int DEFAULT 0, CORR_SOURCE int DEFAULT 0
);
CREATE TABLE DP_LEVEL_LINK_GENO (
    GENO_KEY int, LINKED_GENO_KEY int, OBJECT_GENO_KEY int, PART_ID int, OBJECT int
);
CREATE TABLE DP_OBJECT_LINK_GENO (
    LINKED_GENO_KEY int, OBJECT_ID int, OBJECT int
);
CREATE TABLE PART_DOCUMENTS (
    DOC_REVNO int, IDOC_ID int, LINKED_REFERED_DESC varchar(1000), LINK_TYPE int, PART_ID int
);
CREATE TABLE PART_DOCUMENTS_REV (
    IDOC_ID int, INT_DOC_REV_NO int, INT_PART_REV_NO int, LINK_TYPE int, PART_ID int
);
CREATE TABLE DOC_INFO (
    IDOC_ID int PRIMARY KEY, DOC_DESCRIPTION varchar(1000), DOC_NO varchar(100), DOC_STATUS int DEFAULT 0,
    FILE_ID int, GENO_KEY int, INT_REV_NO int DEFAULT 0, NO_OF_SHEETS int, REV_NO_VALUE varchar(50),
    SHEET_NO varchar(20), SHEET_SIZE varchar(50), ORDER_ID int, REV_SERIES_ID int, USER_REV_NO_VALUE varchar(20),
    IS_DEPENDENT int DEFAULT 0, RECIVE_BACK_ON datetime, APP_STAT_CODE varchar(20), CLIENT_REF varchar(100)
);
CREATE TABLE DOC_INFO_REV (
    DOC_DESCRIPTION varchar(1000), DOC_NO varchar(100), DOC_STATUS int DEFAULT 0, FILE_ID int, GENO_KEY int,
    IDOC_ID int, INT_REV_NO int DEFAULT 0, NO_OF_SHEETS int, REV_NO_VALUE varchar(50), SHEET_NO varchar(20),
    SHEET_SIZE varchar(50), RECIVE_BACK_ON datetime, APP_STAT_CODE varchar(20), CLIENT_REF varchar(100)
);
-- Parent/child relations between document revisions, walked by DOC_RELATION_RECURSE_DOWN below
-- (the code names no relation table; this one is the procedure's own input).
CREATE TABLE DOC_RELATION (
    PARENT_IDOC_ID int, PARENT_REV_NO int, CHILD_IDOC_ID int, CHILD_REV_NO int
);
CREATE TABLE DOC_INFO_ASSO (
    FILE_ID int, DOC_ID_ASSO varchar(50), ASSOCIATION_TYPE int, LINK_OBJECT_ID int
);
CREATE TABLE DOC_SIZE_MSTR (
    SHT_DESC varchar(1000), SHT_SIZE varchar(50)
);
CREATE TABLE FILE_INDEX (
    FILE_ID int PRIMARY KEY, COUT_BY varchar(50), DOC_TYPE varchar(50), FILE_TYPE varchar(50),
    ORIGINAL_F_NAME varchar(255), COUT_PATH varchar(255)
);
CREATE TABLE SEC_GENEALOGY_USER (
    GENO_KEY int, LOGIN_NAME varchar(50), CAN_ADD int
);
CREATE TABLE SEC_GENEALOGY_USER_GRP (
    GENO_KEY int, USER_GROUP_ID int, CAN_ADD int
);
CREATE TABLE OBJECT_VIEWS_CACHE (
    CUSTOMIZE_OBJECT int, GENO_KEY int, IS_PERSONALIZE int DEFAULT 0, LOGIN_NAME varchar(50), VIEW_ID int
);
CREATE TABLE EXPLORER_PF_SEND_TO (
    FOLDER_ID int, FOLDER_TYPE int, OBJECT_ID int
);
CREATE TABLE SHORTCUTS (
    OBJECT_ID int
);

-- ===== Plants, servers and attributes =====

CREATE TABLE PLANT_MASTER (
    PLANT_ID int PRIMARY KEY, LOCATION varchar(255), PLANT_CODE varchar(50), PLANT_DESC varchar(1000)
);
CREATE TABLE SERVER_MST (
    SERVER_ID int PRIMARY KEY, SERVER_DESC varchar(1000)
);
CREATE TABLE USER_PLANTS (
    IS_DEFAULT int DEFAULT 0, LOGIN_NAME varchar(50), PLANT_ID int
);
-- Plant attributes ATT1..ATT15 of a part (PLANT_ID holds the server id, CPartMaster.Create.cs).
CREATE TABLE PART_PLANT (
    ATT1 varchar(100), ATT10 varchar(100), ATT11 varchar(100), ATT12 varchar(100), ATT13 varchar(100),
    ATT14 varchar(100), ATT15 varchar(100), ATT2 varchar(100), ATT3 varchar(100), ATT4 varchar(100),
    ATT5 varchar(100), ATT6 varchar(100), ATT7 varchar(100), ATT8 varchar(100), ATT9 varchar(100),
    PART_ID int, PLANT_ID int
);
-- Which plant an object (OBJECT_TYPE 2 part, 8 BOM) was added to (OPERATION_TYPE) or removed from.
CREATE TABLE PLANT_OBJECTS (
    OBJECT_ERP_STATUS int DEFAULT 0, OBJECT_ID int, OBJECT_TYPE int, OPERATION_TYPE int DEFAULT 0,
    PLANT_ID int
);
CREATE TABLE ATTRIBUTE_MASTER (
    ATTRIBUTE_ID int PRIMARY KEY, ATTRIBUTE_LABEL varchar(255), ATTRIBUTE_NAME varchar(255),
    CHAR_VALUE varchar(255), DATA_TYPE int, DECIMAL_SIZE int, DEFAULT_VALUE varchar(255), FIELD_SIZE int,
    LOV_TYPE int, MANDATORY int, VISIBLE int
);
CREATE TABLE ATTRIBUTE_CATEGORY_LINK (
    ATTRIBUTE_CATEGORY_ID int, ATTRIBUTE_ID int NOT NULL
);
CREATE TABLE PLANT_ATTRIBUTE_CATEGORY_LINK (
    ATTRIBUTE_CATEGORY_ID int, PLANT_ID int NOT NULL
);
CREATE TABLE ATTRIBUTE_DATE_LOV (
    ATTRIBUTE_ID int, LOV_VALUE varchar(255)
);
CREATE TABLE ATTRIBUTE_NUM_LOV (
    ATTRIBUTE_ID int, LOV_VALUE varchar(255)
);
CREATE TABLE ATTRIBUTE_TEXT_LOV (
    ATTRIBUTE_ID int, LOV_VALUE varchar(255)
);
-- Attribute values of an object in a plant: TEXT_n / NUMBER_n / DATE_n slots.
CREATE TABLE OBJECT_ATTRIBUTE_VALUES (
    DATE_1 datetime, DATE_10 datetime, DATE_11 datetime, DATE_12 datetime, DATE_13 datetime,
    DATE_14 datetime, DATE_15 datetime, DATE_16 datetime, DATE_17 datetime, DATE_18 datetime,
    DATE_19 datetime, DATE_2 datetime, DATE_20 datetime, DATE_21 datetime, DATE_22 datetime,
    DATE_23 datetime, DATE_24 datetime, DATE_25 datetime, DATE_26 datetime, DATE_27 datetime,
    DATE_28 datetime, DATE_29 datetime, DATE_3 datetime, DATE_30 datetime, DATE_4 datetime, DATE_5 datetime,
    DATE_6 datetime, DATE_7 datetime, DATE_8 datetime, DATE_9 datetime, NUMBER_1 numeric(18,4),
    NUMBER_10 numeric(18,4), NUMBER_11 numeric(18,4), NUMBER_12 numeric(18,4), NUMBER_13 numeric(18,4),
    NUMBER_14 numeric(18,4), NUMBER_15 numeric(18,4), NUMBER_16 numeric(18,4), NUMBER_17 numeric(18,4),
    NUMBER_18 numeric(18,4), NUMBER_19 numeric(18,4), NUMBER_2 numeric(18,4), NUMBER_20 numeric(18,4),
    NUMBER_21 numeric(18,4), NUMBER_22 numeric(18,4), NUMBER_23 numeric(18,4), NUMBER_24 numeric(18,4),
    NUMBER_25 numeric(18,4), NUMBER_26 numeric(18,4), NUMBER_27 numeric(18,4), NUMBER_28 numeric(18,4),
    NUMBER_29 numeric(18,4), NUMBER_3 numeric(18,4), NUMBER_30 numeric(18,4), NUMBER_4 numeric(18,4),
    NUMBER_5 numeric(18,4), NUMBER_6 numeric(18,4), NUMBER_7 numeric(18,4), NUMBER_8 numeric(18,4),
    NUMBER_9 numeric(18,4), OBJECT_ID int, OBJECT_REV_NO int, OBJECT_TYPE int, PLANT_ID int,
    TEXT_1 varchar(1000), TEXT_10 varchar(1000), TEXT_11 varchar(1000), TEXT_12 varchar(1000),
    TEXT_13 varchar(1000), TEXT_14 varchar(1000), TEXT_15 varchar(1000), TEXT_16 varchar(1000),
    TEXT_17 varchar(1000), TEXT_18 varchar(1000), TEXT_19 varchar(1000), TEXT_2 varchar(1000),
    TEXT_20 varchar(1000), TEXT_21 varchar(1000), TEXT_22 varchar(1000), TEXT_23 varchar(1000),
    TEXT_24 varchar(1000), TEXT_25 varchar(1000), TEXT_26 varchar(1000), TEXT_27 varchar(1000),
    TEXT_28 varchar(1000), TEXT_29 varchar(1000), TEXT_3 varchar(1000), TEXT_30 varchar(1000),
    TEXT_4 varchar(1000), TEXT_5 varchar(1000), TEXT_6 varchar(1000), TEXT_7 varchar(1000),
    TEXT_8 varchar(1000), TEXT_9 varchar(1000), ATTR1 varchar(255), ATTR2 varchar(255), ATTR3 varchar(255)
);

-- ===== Custom properties =====

CREATE TABLE CUSTOM_CHAR_MSTR (
    CHAR_ID int PRIMARY KEY, CHAR_NAME varchar(255), DATA_TYPE int, DECIMAL_SIZE int,
    DEFAULT_VALUE varchar(255), FIELD_NAME varchar(255), FIELD_SIZE int, IS_MANDATORY int DEFAULT 0,
    LOV_TYPE int, TABLE_ID int
);
CREATE TABLE CUSTOM_CLASS_CHAR_MSTR (
    CHAR_ID int, CLASS_ID int, IS_OBSOLETE int DEFAULT 0
);
CREATE TABLE CUSTOM_LOV_MSTR (
    CHAR_ID int, LOV_VALUE varchar(255)
);
CREATE TABLE CUSTOM_OBJECT_TYPE_CHAR_LINK (
    CHAR_ID int, FIELD_NAME varchar(255), OBJECT_TYPE int
);
CREATE TABLE CUSTOM_OBJ_TYPE_CLASS_LINK (
    CLASS_ID int, FIELD_OBJECT_TYPE int, OBJ_TYPE int, OBJ_TYPE_ID int
);
CREATE TABLE CUSTOM_PRODUCT_STRUCTURE_CHAR_DETAILS (
    ITEM_ID int, OBJECT_ID int, OBJECT_TYPE int
);
CREATE TABLE MAPPING_MASTER (
    FIELD_NAME varchar(255), FIELD_NAME_DISPLAY varchar(255), OBJECT_TYPE int, TABLE_NAME varchar(255),
    TABLE_NAME_ALIAS varchar(255)
);

-- ===== BOM headers, lines and redlines =====

-- BOM headers (SYS_COUNTERS.NEXT_BOM_ID); ORDER_ID set for material (order) BOMs.
CREATE TABLE BOM_HDR (
    BOM_ID int PRIMARY KEY, APPROVED_BY varchar(50), APPROVED_ON datetime, BOM_ALT int, BOM_CATEGORY_ID int,
    BOM_ERP_STATUS int DEFAULT 0, BOM_GROUP_ID int, BOM_STATUS int DEFAULT 0, BOM_USAGE_ID int,
    COMMENT_ON_COMPLETE varchar(1000), COMMENT_ON_RELEASE varchar(1000), COMMENT_ON_REVISE varchar(1000),
    COMMENT_ON_REVOKE varchar(1000), CREATED_ON datetime, INT_REV_NO int DEFAULT 0,
    INT_REV_NO_INDEX int DEFAULT 0, IS_UNDER_REV int DEFAULT 0, IS_VARIANT int DEFAULT 0,
    LAST_EDITED_BY varchar(50), LAST_EDITED_ON datetime, ORDER_ID int, PARENT_PART_ID int, PLANT_ID int,
    QTY numeric(18,4), REJECTED_BY varchar(50), RELEASED_BY varchar(50), RELEASED_ON datetime,
    REMARKS varchar(1000), REVISED_BY varchar(50), REVISED_ON datetime, REVOKED_BY varchar(50),
    REVOKED_ON datetime, REV_SERIES_ID int, STD_BOM_ID int, STD_BOM_INT_REV_NO int, VALID_FROM datetime,
    WEIGHT_UOM varchar(50), CREATED_BY varchar(50)
);
CREATE TABLE BOM_HDR_REV (
    APPROVED_BY varchar(50), APPROVED_ON datetime, BOM_ALT int, BOM_CATEGORY_ID int, BOM_GROUP_ID int,
    BOM_ID int, BOM_STATUS int DEFAULT 0, BOM_USAGE_ID int, COMMENT_ON_REVISE varchar(1000),
    CREATED_ON datetime, INT_REV_NO int DEFAULT 0, IS_VARIANT int DEFAULT 0, LAST_EDITED_BY varchar(50),
    LAST_EDITED_ON datetime, PARENT_PART_ID int, PART_REV_NO int, PLANT_ID int, QTY numeric(18,4),
    RELEASED_BY varchar(50), RELEASED_ON datetime, REMARKS varchar(1000), REVISED_BY varchar(50),
    REVISED_ON datetime, REV_SERIES_ID int, STD_BOM_ID int, VALID_FROM datetime, CREATED_BY varchar(50)
);
-- BOM lines (SYS_COUNTERS.NEXT_ITEM_ID); CHILD_BOM_ID points at the child part's BOM.
CREATE TABLE BOM_DTL (
    ITEM_ID int PRIMARY KEY, BASE_QTY numeric(18,4), BASE_UOM_CODE varchar(50), BOM_ID int, CHILD_BOM_ID int,
    CHILD_PART_ID int, CIRCUIT_REF varchar(50), CLASS_CAT_ID int, CLASS_NO varchar(50), CLASS_TYPE_ID int,
    CONV_FACT1 numeric(18,4), CONV_FACT2 numeric(18,4), CONV_FACT3 numeric(18,4), CONV_FACT4 numeric(18,4),
    CONV_FACT5 numeric(18,4), CONV_UOM1 varchar(50), CONV_UOM2 varchar(50), CONV_UOM3 varchar(50),
    CONV_UOM4 varchar(50), CONV_UOM5 varchar(50), CONV_VOL1 numeric(18,4), CONV_VOL2 numeric(18,4),
    CONV_VOL3 numeric(18,4), CONV_VOL4 numeric(18,4), CONV_VOL5 numeric(18,4), DEPEND_ID int,
    GROSS_WEIGHT numeric(18,4), IS_DELETED int DEFAULT 0, IS_NON_MOUNTED int DEFAULT 0, ITEM_CAT_ID int,
    ITEM_INDICATOR int DEFAULT 0, ITEM_NO int, ITEM_PART_REV_NO_ON_RELEASE varchar(50),
    ITEM_QTY numeric(18,4), LAST_MODIFIED_BOM_INT_REV_NO int, MBOM_ID int, NET_VOLUME numeric(18,4),
    NET_WEIGHT_UOM varchar(50), ORDER_ID int, PARENT_BOM_INT_REV_NO int, PART_ID int, PLANT_ID int,
    PROCESS_ID int, QTY_AS_REQD int DEFAULT 0, SHAPE_ID int, SOURCE_ID int, SPARE_PART_IND_ID int,
    STD_BOM_ITEM_ID int, STORE_ID int, SUB_ITEM_NO varchar(50), SUPPLY_TYPE_ID int, TEXT_ITEM1 varchar(1000),
    TEXT_ITEM2 varchar(1000), UNIT_WEIGHT numeric(18,4), VAR_SIZE1 varchar(100), VAR_SIZE2 varchar(100),
    VAR_SIZE3 varchar(100), VAR_SIZE4 varchar(100), VAR_SIZE5 varchar(100), VAR_SIZE6 varchar(100),
    VAR_SIZE7 varchar(100), VAR_SIZE8 varchar(100), VAR_SIZE9 varchar(100), WEIGHT_UOM varchar(50)
);
CREATE TABLE BOM_DTL_REV (
    BASE_QTY numeric(18,4), BASE_UOM_CODE varchar(50), BOM_ID int, BOM_REV_NO int, CHILD_BOM_ID int,
    CHILD_PART_ID int, CHILD_PART_REV_NO int, CIRCUIT_REF varchar(50), CONV_FACT1 numeric(18,4),
    CONV_FACT2 numeric(18,4), CONV_FACT3 numeric(18,4), CONV_FACT4 numeric(18,4), CONV_FACT5 numeric(18,4),
    CONV_UOM1 varchar(50), CONV_UOM2 varchar(50), CONV_UOM3 varchar(50), CONV_UOM4 varchar(50),
    CONV_UOM5 varchar(50), CONV_VOL1 numeric(18,4), CONV_VOL2 numeric(18,4), CONV_VOL3 numeric(18,4),
    CONV_VOL4 numeric(18,4), CONV_VOL5 numeric(18,4), GROSS_WEIGHT numeric(18,4), IS_DELETED int DEFAULT 0,
    IS_NON_MOUNTED int DEFAULT 0, ITEM_CAT_ID int, ITEM_ID int, ITEM_INDICATOR int DEFAULT 0, ITEM_NO int,
    ITEM_QTY numeric(18,4), NET_VOLUME numeric(18,4), PLANT_ID int, QTY_AS_REQD int DEFAULT 0, SHAPE_ID int,
    SOURCE_ID int, STD_BOM_ITEM_ID int, SUB_ITEM_NO varchar(50), TEXT_ITEM1 varchar(1000),
    TEXT_ITEM2 varchar(1000), VAR_SIZE1 varchar(100), VAR_SIZE2 varchar(100), VAR_SIZE3 varchar(100),
    VAR_SIZE4 varchar(100), VAR_SIZE5 varchar(100), VAR_SIZE6 varchar(100), VAR_SIZE7 varchar(100),
    VAR_SIZE8 varchar(100), VAR_SIZE9 varchar(100), WEIGHT_UOM varchar(50)
);
CREATE TABLE BOM_PLANT (
    BOM_ID int, PLANT_ID int
);
CREATE TABLE BOM_CIRCUIT_REF (
    BOM_ID int, CIRCUIT_REF varchar(50), ITEM_ID int
);
CREATE TABLE SUB_ITEM_SERIES_MASTER (
    EXTERNAL_SERIES_ID int, INTERNAL_SERIES_ID int, SUB_ITEM_VAL int
);
-- Redlined BOM lines of a change request (SYS_COUNTERS.NEXT_BOM_REDLINE_ID).
CREATE TABLE REDLINE_BOM_DTL (
    BOM_REDLINE_ID int PRIMARY KEY, BASE_QTY numeric(18,4), BASE_UOM_CODE varchar(50), BOM_ID int,
    CHILD_BOM_ID int, CHILD_PART_ID int, CIRCUIT_REF varchar(50), CONV_FACT1 numeric(18,4),
    CONV_FACT2 numeric(18,4), CONV_FACT3 numeric(18,4), CONV_FACT4 numeric(18,4), CONV_FACT5 numeric(18,4),
    CONV_UOM1 varchar(50), CONV_UOM2 varchar(50), CONV_UOM3 varchar(50), CONV_UOM4 varchar(50),
    CONV_UOM5 varchar(50), CONV_VOL1 numeric(18,4), CONV_VOL2 numeric(18,4), CONV_VOL3 numeric(18,4),
    CONV_VOL4 numeric(18,4), CONV_VOL5 numeric(18,4), CR_ID int, GROSS_WEIGHT numeric(18,4),
    IS_DELETED int DEFAULT 0, IS_NON_MOUNTED int DEFAULT 0, ITEM_CAT_ID int, ITEM_ID int,
    ITEM_INDICATOR int DEFAULT 0, ITEM_MODE int, ITEM_NO int, ITEM_QTY numeric(18,4),
    LAST_MODIFIED_BOM_INT_REV_NO int, NET_VOLUME numeric(18,4), OLD_CHILD_PART_ID int, ORDER_ID int,
    PLANT_ID int, QTY_AS_REQD int DEFAULT 0, REQUEST_ID int, SHAPE_ID int, SOURCE_ID int,
    STD_BOM_ITEM_ID int, SUB_ITEM_NO varchar(50), TEXT_ITEM1 varchar(1000), TEXT_ITEM2 varchar(1000),
    VAR_SIZE1 varchar(100), VAR_SIZE2 varchar(100), VAR_SIZE3 varchar(100), VAR_SIZE4 varchar(100),
    VAR_SIZE5 varchar(100), VAR_SIZE6 varchar(100), VAR_SIZE7 varchar(100), VAR_SIZE8 varchar(100),
    VAR_SIZE9 varchar(100), WEIGHT_UOM varchar(50)
);
CREATE TABLE REDLINE_CR_BOM_LINK (
    BOM_ID int, OBJECT_TYPE int, REQUEST_ID int
);
CREATE TABLE BOM_USAGE_MASTER (
    BOM_USAGE_ID int PRIMARY KEY, BOM_USAGE varchar(50)
);
CREATE TABLE BOM_GROUP_MASTER (
    BOM_GROUP_ID int PRIMARY KEY, BOM_GROUP varchar(50), IS_CONFIG int DEFAULT 0
);
CREATE TABLE BOM_CAT_MASTER (
    BOM_CAT_ID int PRIMARY KEY, BOM_CAT varchar(50)
);
CREATE TABLE CIRCUIT_DEPENDENCY_MASTER (
    CIRCUIT_DEPENDENCY_ID int PRIMARY KEY, CIRCUIT_DEPENDENCY varchar(50)
);
CREATE TABLE CONFIG_BOM (
    ALLOW_PART_NO_DUPLICATE_BOM int, BOM_ROUTING int, COMP_BOM_CHILD_BOM_REL int,
    COMP_BOM_CHILD_PART_REL int, COMP_BOM_PARENT_PART_NOT_REL int, RESTRICT_DELETED_ITEM_IN_BOM int,
    REV_SERIES_ID int
);

-- ===== Accessories, substitutes, vendors =====

CREATE TABLE PART_ACC_SUB_TOOLS (
    ACC_SUB_TOOL int, ACC_SUB_TOOL_PART_ID int, PART_ID int
);
CREATE TABLE SUBSTITUTE_PARTS (
    ITEM_ID int, REMARKS varchar(1000), SUB_PART_ID int
);
CREATE TABLE SUBSTITUTE_PARTS_DEL (
    ITEM_ID int, REMARKS varchar(1000), REVISION_NO int, SUB_PART_ID int
);
CREATE TABLE BOM_SOURCE_VENDOR_DETAILS (
    ITEM_ID int, PART_VENDORS varchar(50), PRIORITY int, VENDOR_CODE varchar(50),
    VENDOR_REMARKS varchar(1000)
);

-- ===== Change requests and change notices =====

CREATE TABLE CR_MST (
    CR_ID int PRIMARY KEY, CR_REF_NO varchar(100), STATUS int DEFAULT 0, APPROVED_BY varchar(50),
    APPROVED_ON datetime
);
CREATE TABLE CR_OBJECTS (
    CR_ID int, INT_REV_NO int DEFAULT 0, OBJECT_ID int, OBJECT_TYPE int, DCN_ID int
);
CREATE TABLE CR_REQUESTS (
    CR_ID int, IS_GENERATED int DEFAULT 0, OBJECT_ID int, OBJECT_TYPE int, REQUEST_ID int,
    REQUEST_STATUS int DEFAULT 0, REQ_ID int
);
CREATE TABLE DCN_MST (
    DCN_ID int PRIMARY KEY, APPROVED_BY varchar(50), APPROVED_ON datetime, CHECKLIST_ID int, CR_ID int,
    DCN_REF_NO varchar(100), STATUS int DEFAULT 0
);
CREATE TABLE DCN_OBJECTS (
    DCN_ID int, OBJECT_ID int, OBJECT_TYPE int, REVISION_NO int
);
CREATE TABLE DCN_REQUEST_DET (
    ACCEPTED_BY varchar(50), ACCEPTED_ON datetime, AUTOCREATE int, CAUSE_CODE varchar(50), DCN_ID int,
    DESC_OF_CHANGE_NEEDED varchar(1000), LAST_EDITED_BY varchar(50), LAST_EDITED_ON datetime, OBJECT_ID int,
    OBJECT_TYPE int, PRIORITY varchar(50), REASON_FOR_CHANGE varchar(1000), REQUEST_BY varchar(50),
    REQUEST_ID int, REQUEST_ON datetime, REQUEST_REMARKS varchar(1000), REQUEST_STATUS int DEFAULT 0,
    REQ_ID int
);
CREATE TABLE CHKL_TRN_HDR (
    CHKL_TRN_ID int, STATUS int DEFAULT 0
);
CREATE TABLE CONFIG_CR (
    CN_ATTACH_IS_MANDATORY int, CN_REL_TYPE int, IS_BOM_REDLINE_ENABLED int, IS_CR_REQ_PART int,
    IS_OBJ_REV_CR_APP int
);

-- ===== Workflow extras =====

CREATE TABLE WF_TEAM_MST (
    WF_TEAM_ID int PRIMARY KEY, WF_ID int, WF_TEAM_NAME varchar(255), WORK_FLOW_TEAM_CODE varchar(50),
    STATUS int DEFAULT 0
);
CREATE TABLE WF_TEAM_STAGE_DET (
    STAGE_TYPE int, TRANSMITTAL_NEEDED int, WF_TEAM_ID int, WF_TEAM_NAME varchar(255)
);
CREATE TABLE WF_STAGE_DET (
    WF_ID int, STAGE_ID int, STAGE_TYPE int, STAGE_NAME varchar(255)
);
CREATE TABLE WF_RUN_STAGE_STATUS (
    CLOSED_ON datetime, STATUS int DEFAULT 0, RUN_ID int, STAGE_ID int
);
CREATE TABLE WF_RUN_STAGE_RES_LIST (
    LOGIN_NAME varchar(50), RUN_ID int, STAGE_ID int
);
CREATE TABLE USER_MSTR (
    LOGIN_NAME varchar(50) PRIMARY KEY, EXT_MAIL_ID varchar(255), USERDISABLED int DEFAULT 0,
    USER_NAME varchar(255)
);

-- ===== Orders, WBS and other masters =====

CREATE TABLE ORDER_AMMENDMENT (
    AMMENDMENT_REASON varchar(1000), INT_REV_NO int DEFAULT 0, ORDER_ID int, ORDER_REV_NO int,
    REVISED_BY varchar(50), REVISED_ON datetime, REV_SERIES_ID int
);
CREATE TABLE ORDER_LINE_ITEMS (
    OBJECT_ID int, OBJECT_TYPE int, ORDER_ID int
);
CREATE TABLE ORDER_SYSTEM (
    ORD_SYS_ID int
);
CREATE TABLE ORDER_TYPE (
    ORD_ITEM_ID int
);
CREATE TABLE FO_HDR (
    FO_ID int, FO_NO varchar(100), ORDER_ID int
);
CREATE TABLE FO_DTL (
    FO_ID int, PART_ID int
);
CREATE TABLE WBS_HEADER (
    ORDER_ID int, STATUS int DEFAULT 0, WBS_ID int, WBS_REF_NO varchar(50)
);
CREATE TABLE WBS_DETAILS (
    TASK_ID int, TASK_NAME varchar(255), TASK_REVNO int, WBS_ID int, STATUS int DEFAULT 0
);
CREATE TABLE WBS_OBJECTS (
    LINK_TYPE int, OBJECT_ID int, OBJECT_TYPE int, PERCENTAGE_PROGRESS numeric(18,4), TASK_ID int,
    TASK_REV_NO int, WORK_PERCENT numeric(18,4)
);
CREATE TABLE WBS_IMPORT_HDR (
    FILE_ID int, IMPORT_ID int, WBS_ID int
);

-- ===== Columns of tables owned by db/10_core.sql =====

-- The notice checks read whether a workflow run is guided (CPartMaster.ChangeNoticeValidation.cs, cCommon.cs).
ALTER TABLE WF_RUN ADD COLUMN IF NOT EXISTS GUIDED_UNGUIDED int DEFAULT 0;
-- Order revision queries join ORDER_MASTER to the revision series (CChangeManagement.cs, CBom*.cs).
ALTER TABLE ORDER_MASTER ADD COLUMN IF NOT EXISTS LAST_EDITED_BY varchar(50);
ALTER TABLE ORDER_MASTER ADD COLUMN IF NOT EXISTS LAST_EDITED_ON datetime;

-- ===== Configuration rows (the code reads Rows[0]) =====

-- One revision series (id 1) with internal revisions 0..9 shown as A..J, used by the config rows.
INSERT INTO REV_SERIES_HDR_MST (REV_SERIES_ID, REV_SERIES, REV_SERIES_DESCR, DESCR) VALUES (1, 'DEFAULT', 'Default series', 'Default series');
INSERT INTO REV_SERIES_DTL_MSTR (REV_SERIES_ID, INTERNAL_REV_NO, EXTERNAL_REV_NO, EXTERNAL_REV_NO_MINOR)
    SELECT 1, n, chr(65 + n), '' FROM generate_series(0, 9) n;
INSERT INTO CONFIG_PART (REV_SERIES_ID, REL_PART_ON_DOC_REL, REV_PART_ON_BOM_REV, INCREASE_PART_REV_NO_ON_BOM_REV) VALUES (1, 0, 0, 0);
INSERT INTO CONFIG_BOM (REV_SERIES_ID, COMP_BOM_CHILD_BOM_REL, COMP_BOM_CHILD_PART_REL, COMP_BOM_PARENT_PART_NOT_REL,
    ALLOW_PART_NO_DUPLICATE_BOM, RESTRICT_DELETED_ITEM_IN_BOM, BOM_ROUTING) VALUES (1, 0, 0, 0, 0, 0, 0);
INSERT INTO CONFIG_CR (CN_REL_TYPE, CN_ATTACH_IS_MANDATORY, IS_BOM_REDLINE_ENABLED, IS_CR_REQ_PART, IS_OBJ_REV_CR_APP) VALUES (0, 0, 0, 0, 0);

-- ===== Procedures (called as EXEC p a,b / bare p a,b; the stand-in runs SELECT * FROM p(a,b)) =====

-- BOM integrity check: 1 when placing child part p_child under parent part p_parent in plant p_plant
-- would make a cycle (the child is the parent, or the parent already sits somewhere below the child
-- in the plant's BOM structure), else 0. Called by CBom.CheckIntegrity (CBom.RedlineAndUpdateDetail.cs), which reads
-- the first column of the first row.
CREATE FUNCTION BOM_INTEGRAL(p_parent int, p_child int, p_plant int) RETURNS TABLE (VIOLATES int) AS $$
    WITH RECURSIVE BELOW(PART_ID) AS (
        SELECT p_child
        UNION
        SELECT BD.CHILD_PART_ID FROM BELOW
            JOIN BOM_HDR BH ON BH.PARENT_PART_ID = BELOW.PART_ID AND BH.PLANT_ID = p_plant
            JOIN BOM_DTL BD ON BD.BOM_ID = BH.BOM_ID AND COALESCE(BD.IS_DELETED, 0) = 0
    )
    SELECT CASE WHEN EXISTS (SELECT 1 FROM BELOW WHERE PART_ID = p_parent) THEN 1 ELSE 0 END;
$$ LANGUAGE sql;

-- Workflow flags of a part (or BOM) in a plant: HAS_WF = workflow runs of the object (part 'PRT' or
-- BOM 'BOM') still running (status 0/1); TASK_HAS_WF = WBS task links of the object whose task
-- carries a workflow run; IS_BOMPARTDOC = 1 when the part has linked (LINK_TYPE 0) documents.
-- Called by CBom.getBOM_WF (CBom.DocumentBuild.cs, with a BOM id) and CBom.CheckWorkflow (CBom.DocumentBuild.cs,
-- with parent and child part ids), which read HAS_WF, TASK_HAS_WF and IS_BOMPARTDOC of row 0.
CREATE FUNCTION BOM_WF(p_object_id int, p_plant int) RETURNS TABLE (HAS_WF int, TASK_HAS_WF int, IS_BOMPARTDOC int) AS $$
    SELECT
        (SELECT count(*)::int FROM WF_RUN WR
            WHERE WR.OBJECT_ID = p_object_id AND WR.OBJECT_TYPE IN ('PRT', 'BOM') AND COALESCE(WR.STATUS, 0) IN (0, 1)),
        (SELECT count(*)::int FROM WBS_OBJECTS WO
            JOIN WF_RUN WR ON WR.OBJECT_ID = WO.TASK_ID AND WR.OBJECT_TYPE = 'TSK'
            WHERE WO.OBJECT_ID = p_object_id AND COALESCE(WO.LINK_TYPE, 0) = 0),
        CASE WHEN EXISTS (SELECT 1 FROM PART_DOCUMENTS PD WHERE PD.PART_ID = p_object_id AND PD.LINK_TYPE = 0)
             THEN 1 ELSE 0 END;
$$ LANGUAGE sql;

-- Points the BOM lines that use child part p_child_part, in the plant's BOMs of the same usage (and
-- group, when p_group > 0) that belong to no order and have the variant flag p_is_variant and the
-- alternate p_bom_alt (the pairs CBom.CanAddChildBOM accepts), at the child's BOM p_child_bom. Called by
-- CBom.UpdateChildBOMID (CBom.ItemLinks.cs) from CBom.DocumentBuild.cs and CChangeManagement.cs.
CREATE FUNCTION UPDATE_CHILD_BOMID(p_is_variant int, p_bom_alt int, p_usage int, p_group int, p_child_bom int,
                                   p_plant int, p_child_part int) RETURNS TABLE (ROWS_UPDATED int) AS $$
    WITH U AS (
        UPDATE BOM_DTL BD SET CHILD_BOM_ID = p_child_bom
        FROM BOM_HDR BH
        WHERE BH.BOM_ID = BD.BOM_ID AND BD.CHILD_PART_ID = p_child_part AND COALESCE(BD.IS_DELETED, 0) = 0
          AND BH.PLANT_ID = p_plant AND BH.BOM_USAGE_ID = p_usage
          AND COALESCE(BH.IS_VARIANT, 0) = p_is_variant AND BH.BOM_ALT = p_bom_alt
          AND (p_group <= 0 OR BH.BOM_GROUP_ID = p_group)
          AND COALESCE(BH.ORDER_ID, 0) = 0
        RETURNING 1)
    SELECT count(*)::int FROM U;
$$ LANGUAGE sql;

-- Same as UPDATE_CHILD_BOMID for the material (order) BOMs of order p_order: lines using child part
-- p_child_part in BOMs of the order with the same usage (and group when > 0) get CHILD_BOM_ID =
-- p_child_bom. p_plant (the child BOM's plant) narrows only when > 0.
-- Called by CBom.UpdateMATBOMChildBOMID (CBom.ItemLinks.cs) from CChangeManagement.cs.
CREATE FUNCTION UPDATE_MATBOM_CHILD_BOMID(p_is_variant int, p_usage int, p_group int, p_child_bom int, p_plant int,
                                          p_child_part int, p_order int) RETURNS TABLE (ROWS_UPDATED int) AS $$
    WITH U AS (
        UPDATE BOM_DTL BD SET CHILD_BOM_ID = p_child_bom
        FROM BOM_HDR BH
        WHERE BH.BOM_ID = BD.BOM_ID AND BD.CHILD_PART_ID = p_child_part AND COALESCE(BD.IS_DELETED, 0) = 0
          AND BH.ORDER_ID = p_order AND BH.BOM_USAGE_ID = p_usage
          AND (p_group <= 0 OR BH.BOM_GROUP_ID = p_group)
          AND (p_plant <= 0 OR BH.PLANT_ID = p_plant)
        RETURNING 1)
    SELECT count(*)::int FROM U;
$$ LANGUAGE sql;

-- Releases (BOM_STATUS 2) material BOM p_bom when every live line of it is a standard-BOM item (a
-- line copied from the standard BOM, STD_BOM_ITEM_ID set), i.e. the order added nothing of its own.
-- Called through ExecuteSQL after the material BOM is synchronised (CChangeManagement.cs).
CREATE FUNCTION RELEASEBOMHAVINGONLYSTDITEMS(p_bom int) RETURNS TABLE (ROWS_UPDATED int) AS $$
    WITH U AS (
        UPDATE BOM_HDR SET BOM_STATUS = 2, RELEASED_ON = LOCALTIMESTAMP(3)
        WHERE BOM_ID = p_bom AND COALESCE(BOM_STATUS, 0) <> 2
          AND NOT EXISTS (SELECT 1 FROM BOM_DTL BD WHERE BD.BOM_ID = p_bom AND COALESCE(BD.IS_DELETED, 0) = 0
                                                     AND COALESCE(BD.STD_BOM_ITEM_ID, 0) = 0)
        RETURNING 1)
    SELECT count(*)::int FROM U;
$$ LANGUAGE sql;

-- Records the progress of an object on the WBS tasks it is linked to: WBS_OBJECTS rows of object
-- (p_object_type, p_object_id) get PERCENTAGE_PROGRESS = p_percent; p_task_id, p_task_rev and p_wbs_id
-- narrow to one task / revision / WBS when not -1. p_login and p_flag are taken as passed.
-- Called on part release (CPartMaster.ChangeStatus.cs) and BOM release (CBom.StatusChange.cs) with 100,-1,-1,-1.
CREATE FUNCTION UTIL_WBS_UPDATE_PERCENTAGE_COMPLETE(p_object_type int, p_object_id int, p_percent numeric,
        p_task_id int, p_task_rev int, p_wbs_id int, p_login text, p_flag int) RETURNS TABLE (ROWS_UPDATED int) AS $$
    WITH U AS (
        UPDATE WBS_OBJECTS WO SET PERCENTAGE_PROGRESS = p_percent
        WHERE WO.OBJECT_TYPE = p_object_type AND WO.OBJECT_ID = p_object_id
          AND (p_task_id = -1 OR WO.TASK_ID = p_task_id)
          AND (p_task_rev = -1 OR WO.TASK_REV_NO = p_task_rev)
          AND (p_wbs_id = -1 OR WO.TASK_ID IN (SELECT WD.TASK_ID FROM WBS_DETAILS WD WHERE WD.WBS_ID = p_wbs_id))
        RETURNING 1)
    SELECT count(*)::int FROM U;
$$ LANGUAGE sql;

-- The BOMs that use part p_part as a line, as rows of the part's "Used_List": the parent part
-- (ID, NO, DESCRIPTION), USEDAS 'BOM', the BOM, its usage, alternate and the child part. Called by
-- CPartMaster.GetPartDetails (CPartMaster.ReleaseAndStatus.cs); the rows are merged into Used_List
-- (CPartMaster.ReleaseAndStatus.cs), whose BOM_USAGE_ID is text, hence text here too.
CREATE FUNCTION GET_PARENT_BOMS(p_part int) RETURNS TABLE (ID int, NO varchar, DESCRIPTION varchar, USEDAS varchar,
        BOM_ID int, BOM_USAGE_ID varchar, BOM_ALT int, CHILD_PART_ID int) AS $$
    SELECT DISTINCT PM.PART_ID, PM.PART_NO, PM.PART_DESC, 'BOM'::varchar, BH.BOM_ID, BH.BOM_USAGE_ID::varchar,
           BH.BOM_ALT, BD.CHILD_PART_ID
    FROM BOM_DTL BD
    JOIN BOM_HDR BH ON BH.BOM_ID = BD.BOM_ID
    JOIN PART_MASTER PM ON PM.PART_ID = BH.PARENT_PART_ID
    WHERE BD.CHILD_PART_ID = p_part AND COALESCE(BD.IS_DELETED, 0) = 0;
$$ LANGUAGE sql;

-- The document structure below document p_idoc at revision p_rev: every document reached through
-- DOC_RELATION (parent document/revision -> child document/revision), with its level (1 = direct
-- child), its parent and its DOC_INFO number and description. Called by CBOM.DocumentStructure
-- (CBom.DocumentBuild.cs).
CREATE FUNCTION DOC_RELATION_RECURSE_DOWN(p_idoc int, p_rev int) RETURNS TABLE (LEVEL_NO int, PARENT_IDOC_ID int,
        PARENT_REV_NO int, IDOC_ID int, INT_REV_NO int, DOC_NO varchar, DOC_DESCRIPTION varchar) AS $$
    WITH RECURSIVE S(LEVEL_NO, PARENT_IDOC_ID, PARENT_REV_NO, IDOC_ID, INT_REV_NO, PATH) AS (
        SELECT 1, R.PARENT_IDOC_ID, R.PARENT_REV_NO, R.CHILD_IDOC_ID, R.CHILD_REV_NO, ARRAY[p_idoc, R.CHILD_IDOC_ID]
        FROM DOC_RELATION R WHERE R.PARENT_IDOC_ID = p_idoc AND R.PARENT_REV_NO = p_rev
        UNION ALL
        SELECT S.LEVEL_NO + 1, R.PARENT_IDOC_ID, R.PARENT_REV_NO, R.CHILD_IDOC_ID, R.CHILD_REV_NO, S.PATH || R.CHILD_IDOC_ID
        FROM S JOIN DOC_RELATION R ON R.PARENT_IDOC_ID = S.IDOC_ID AND R.PARENT_REV_NO = S.INT_REV_NO
        WHERE R.CHILD_IDOC_ID <> ALL (S.PATH)
    )
    SELECT S.LEVEL_NO, S.PARENT_IDOC_ID, S.PARENT_REV_NO, S.IDOC_ID, S.INT_REV_NO, DI.DOC_NO, DI.DOC_DESCRIPTION
    FROM S LEFT JOIN DOC_INFO DI ON DI.IDOC_ID = S.IDOC_ID
    ORDER BY S.LEVEL_NO, S.IDOC_ID;
$$ LANGUAGE sql;
