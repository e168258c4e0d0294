-- The tables of the example's documents (src/Documents.cs): orders (Order) and their lines
-- order_lines (OrderLine, the Lines collection); an order line refers to products (schema.sql), a
-- reference the OrderLine class checks itself (db.sh may run this file before schema.sql).
-- Also ZZ_SYNC, where the sync service records the variations of saved documents (SyncService
-- creates it the same way when it is missing). Idempotent: example/db.sh runs it on every start.

SET client_min_messages = warning;

CREATE TABLE IF NOT EXISTS orders (
  order_id    serial PRIMARY KEY,
  customer    varchar(60) NOT NULL,
  order_date  date NOT NULL DEFAULT current_date,
  notes       varchar(200)
);

CREATE TABLE IF NOT EXISTS order_lines (
  order_id    integer NOT NULL REFERENCES orders (order_id) ON DELETE CASCADE,
  line_no     integer NOT NULL,
  product_id  integer NOT NULL,
  quantity    integer NOT NULL,
  unit_price  numeric(10,2),
  PRIMARY KEY (order_id, line_no)
);

INSERT INTO orders (order_id, customer, order_date, notes) VALUES
  (1, 'Alfreds Futterkiste', DATE '2024-03-01', 'Deliver before noon'),
  (2, 'Berglunds snabbköp',  DATE '2024-03-04', NULL),
  (3, 'Chop-suey Chinese',   DATE '2024-03-07', 'Call on arrival')
ON CONFLICT DO NOTHING;

-- The seed rows give their numbers; new orders go on after the highest one.
SELECT setval(pg_get_serial_sequence('orders', 'order_id'), (SELECT max(order_id) FROM orders));

INSERT INTO order_lines (order_id, line_no, product_id, quantity, unit_price) VALUES
  (1, 1, 1, 10, 18.00),
  (1, 2, 7,  5, 17.45),
  (2, 1, 11, 2, 32.00),
  (2, 2, 14, 4, 38.00),
  (2, 3, 3, 12, 10.00),
  (3, 1, 17, 24, 15.00)
ON CONFLICT DO NOTHING;

CREATE TABLE IF NOT EXISTS zz_sync (
  id       serial PRIMARY KEY,
  dna      varchar(1000) NOT NULL,
  status   varchar(1) NOT NULL,
  docdom   varchar(200),
  content  text,
  ts       timestamp DEFAULT now()
);

-- Row 1 is the sync pointer (status '.').
INSERT INTO zz_sync (id, dna, status, ts) VALUES (1, '0', '.', NULL) ON CONFLICT DO NOTHING;
SELECT setval(pg_get_serial_sequence('zz_sync', 'id'), (SELECT max(id) FROM zz_sync));
