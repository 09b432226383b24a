-- BOM import (copy, bulk import, build from a CAD structure) and change management: what their
-- jobs use beyond db/20_parts_boms.sql.
SET search_path = dbo, public;

-- Item-number step of a BOM genealogy (CBom.GetDefaultData).
CREATE TABLE IF NOT EXISTS DP_LEVEL_BOM (GENO_KEY int);
ALTER TABLE DP_LEVEL_BOM ADD COLUMN IF NOT EXISTS ITEM_INCR_BY int;

-- What a CAD structure row carries besides the document: its file name, its material and how many
-- times the child occurs in the parent.
ALTER TABLE FILE_INDEX ADD COLUMN IF NOT EXISTS FILE_NAME varchar(255);
ALTER TABLE DOC_INFO ADD COLUMN IF NOT EXISTS MATERIAL varchar(255);
ALTER TABLE DOC_RELATION ADD COLUMN IF NOT EXISTS QUANTITY int;

-- Replaces the db/20 form: CBom.BuildBOM reads the structure as its XREFVIEW table, one row per
-- occurrence numbered CHILD_SL_NO (the root document is row 1, IS_ROOT 1), with the number of its
-- parent row (PARENT_SL_NO), whether it has children, its file name, the part the document is linked
-- to (PART_DOCUMENTS; design links first), whether that part is an assembly, quantity and material.
DROP FUNCTION IF EXISTS DOC_RELATION_RECURSE_DOWN(int, int);
CREATE FUNCTION DOC_RELATION_RECURSE_DOWN(p_idoc int, p_rev int) RETURNS TABLE (CHILD_SL_NO int,
        PARENT_SL_NO int, IS_ROOT int, HAS_CHILD int, LEVEL_NO int, IDOC_ID int, INT_REV_NO int, DOC_NO varchar,
        FILE_NAME varchar, PART_ID int, PART_NO varchar, IS_ASSEMBLY int, QUANTITY int, MATERIAL varchar) AS $$
    WITH RECURSIVE S(LEVEL_NO, IDOC_ID, INT_REV_NO, QUANTITY, PATH) AS (
        SELECT 0, p_idoc, p_rev, 1, ARRAY[p_idoc]
        UNION ALL
        SELECT S.LEVEL_NO + 1, R.CHILD_IDOC_ID, R.CHILD_REV_NO, COALESCE(R.QUANTITY, 1), S.PATH || R.CHILD_IDOC_ID
        FROM S JOIN DOC_RELATION R ON R.PARENT_IDOC_ID = S.IDOC_ID AND R.PARENT_REV_NO = S.INT_REV_NO
        WHERE R.CHILD_IDOC_ID <> ALL (S.PATH)
    ), N AS (SELECT S.*, (ROW_NUMBER() OVER (ORDER BY S.PATH))::int AS SL FROM S)
    SELECT N.SL, COALESCE(P.SL, 0), CASE WHEN N.LEVEL_NO = 0 THEN 1 ELSE 0 END,
           CASE WHEN EXISTS (SELECT 1 FROM N C WHERE C.PATH[1:array_length(C.PATH, 1) - 1] = N.PATH) THEN 1 ELSE 0 END,
           N.LEVEL_NO, N.IDOC_ID, N.INT_REV_NO, DI.DOC_NO, FI.FILE_NAME, PM.PART_ID, PM.PART_NO, PM.IS_ASSEMBLY,
           N.QUANTITY, DI.MATERIAL
    FROM N LEFT JOIN N P ON P.PATH = N.PATH[1:array_length(N.PATH, 1) - 1]
    LEFT JOIN DOC_INFO DI ON DI.IDOC_ID = N.IDOC_ID
    LEFT JOIN FILE_INDEX FI ON FI.FILE_ID = DI.FILE_ID
    LEFT JOIN LATERAL (SELECT M.PART_ID, M.PART_NO, M.IS_ASSEMBLY FROM PART_DOCUMENTS PD
                       JOIN PART_MASTER M ON M.PART_ID = PD.PART_ID
                       WHERE PD.IDOC_ID = N.IDOC_ID ORDER BY PD.LINK_TYPE, M.PART_ID LIMIT 1) PM ON TRUE
    ORDER BY N.SL;
$$ LANGUAGE sql;
