-- BOMs: what the BOM jobs (CBom) need beyond db/20_parts_boms.sql.
SET search_path = dbo, public;

-- CBom.GetAssemblies lists the parts whose type can have a BOM.
ALTER TABLE PART_TYPE_MASTER ADD COLUMN IF NOT EXISTS CAN_HAVE_BOM int DEFAULT 0;
-- CBom.ChangeStatus records who rejected a BOM and when (REJECTED_BY, REJECTED_ON).
ALTER TABLE BOM_HDR ADD COLUMN IF NOT EXISTS REJECTED_ON datetime;
-- CBom.UpdateOrderStatus writes the order's external revision (e.g. 'A') as ORDER_REV_NO.
ALTER TABLE ORDER_AMMENDMENT ALTER COLUMN ORDER_REV_NO TYPE varchar(50);

-- A BOM added to a plant (PLANT_OBJECTS row of OBJECT_TYPE 8, OPERATION_TYPE 0, written by
-- CBom.CreateBOMHdr and ExtendAssignBOMToPlants) is in that plant's BOM_PLANT, which
-- GetBOMPlantDetails, GetAssemblies and DeleteBOMFromPlant read and change.
CREATE OR REPLACE FUNCTION PLANT_OBJECTS_TO_BOM_PLANT() RETURNS trigger AS $$
BEGIN
    INSERT INTO BOM_PLANT (BOM_ID, PLANT_ID) SELECT NEW.OBJECT_ID, NEW.PLANT_ID
        WHERE NOT EXISTS (SELECT 1 FROM BOM_PLANT WHERE BOM_ID = NEW.OBJECT_ID AND PLANT_ID = NEW.PLANT_ID);
    RETURN NEW;
END $$ LANGUAGE plpgsql;
CREATE TRIGGER PLANT_OBJECTS_BOM_PLANT AFTER INSERT ON PLANT_OBJECTS
    FOR EACH ROW WHEN (NEW.OBJECT_TYPE = 8 AND NEW.OPERATION_TYPE = 0) EXECUTE FUNCTION PLANT_OBJECTS_TO_BOM_PLANT();
