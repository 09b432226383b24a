-- Parts: what the bulk part import reads beyond db/20.
SET search_path = dbo, public;

-- The open import of a WBS started by a login (CPartMaster.BulkImport.cs GetOpenImportScript: STATUS 0 is open).
ALTER TABLE WBS_IMPORT_HDR ADD COLUMN IF NOT EXISTS STATUS int DEFAULT 0;
ALTER TABLE WBS_IMPORT_HDR ADD COLUMN IF NOT EXISTS CREATED_BY varchar(50);
