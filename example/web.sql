-- The files of the example's files form (App command set 4): a name and a blob (BLOB header of
-- 16 bytes, "BLOB" then the extension, before the data). Idempotent: db.sh runs it on every start.
CREATE TABLE IF NOT EXISTS web_files (
  file_id   integer PRIMARY KEY,
  file_name varchar(100) NOT NULL,
  content   bytea
);

INSERT INTO web_files (file_id, file_name, content) VALUES
  (1, 'readme.txt', decode('424c4f42747874000000000000000000', 'hex') || convert_to('Hello from a blob field', 'UTF8'))
ON CONFLICT DO NOTHING;
