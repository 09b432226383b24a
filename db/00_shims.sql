-- What PostgreSQL defines itself for the T-SQL the library sends: schema dbo (first on the
-- search path), ISNULL, GETDATE, "+" on strings and the datetime type.
CREATE SCHEMA IF NOT EXISTS dbo;
SET search_path = dbo, public;

CREATE FUNCTION dbo.isnull(anycompatible, anycompatible) RETURNS anycompatible
    AS 'SELECT COALESCE($1, $2)' LANGUAGE sql IMMUTABLE;
CREATE FUNCTION dbo.getdate() RETURNS timestamp
    AS 'SELECT LOCALTIMESTAMP(3)' LANGUAGE sql;
CREATE OPERATOR dbo.+ (LEFTARG = text, RIGHTARG = text, FUNCTION = textcat);
CREATE DOMAIN dbo.datetime AS timestamp(3);
