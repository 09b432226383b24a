SET search_path = dbo, public;
-- Part status changes, revisions, change notices and part documents.

-- The revision history reads EFFECTIVE_DATE from both halves of its UNION (CPartMaster.AccessoriesAndUsage.cs).
ALTER TABLE PART_MASTER_REV ADD COLUMN IF NOT EXISTS EFFECTIVE_DATE datetime;
