-- The example application's tables and a few seed rows (PostgreSQL).
-- example/db.sh runs this on every start: it must stay idempotent.

SET client_min_messages = warning;

CREATE TABLE IF NOT EXISTS categories (
  category_id   integer PRIMARY KEY,
  category_name varchar(50) NOT NULL,
  description   varchar(200)
);

CREATE TABLE IF NOT EXISTS products (
  product_id    integer PRIMARY KEY,
  product_name  varchar(80) NOT NULL,
  category_id   integer REFERENCES categories (category_id),
  unit_price    numeric(10,2),
  units_in_stock integer,
  discontinued  smallint NOT NULL DEFAULT 0
);

INSERT INTO categories (category_id, category_name, description) VALUES
  (1, 'Beverages',   'Soft drinks, coffees, teas, beers'),
  (2, 'Condiments',  'Sauces, relishes, spreads and seasonings'),
  (3, 'Confections', 'Desserts, candies and sweet breads'),
  (4, 'Dairy',       'Cheeses'),
  (5, 'Grains',      'Breads, crackers, pasta and cereal')
ON CONFLICT DO NOTHING;

INSERT INTO products (product_id, product_name, category_id, unit_price, units_in_stock, discontinued) VALUES
  (1,  'Chai',                  1, 18.00, 39, 0),
  (2,  'Chang',                 1, 19.00, 17, 0),
  (3,  'Aniseed Syrup',         2, 10.00, 13, 0),
  (4,  'Cajun Seasoning',       2, 22.00, 53, 0),
  (5,  'Gumbo Mix',             2, 21.35,  0, 1),
  (6,  'Boysenberry Spread',    2, 25.00, 120, 0),
  (7,  'Pavlova',               3, 17.45, 29, 0),
  (8,  'Teatime Biscuits',      3,  9.20, 25, 0),
  (9,  'Chocolate Biscuits',    3,  9.20, 25, 0),
  (10, 'Gorgonzola',            4, 12.50,  0, 0),
  (11, 'Mascarpone',            4, 32.00,  9, 0),
  (12, 'Mozzarella',            4, 34.80, 14, 0),
  (13, 'Ravioli',               5, 19.50, 20, 0),
  (14, 'Gnocchi',               5, 38.00, 21, 0),
  (15, 'Tagliatelle',           5, 12.00, 10, 0),
  (16, 'Lakkalikoori',          1, 18.00, 57, 0),
  (17, 'Outback Lager',         1, 15.00, 15, 0),
  (18, 'Sasquatch Ale',         1, 14.00, 111, 0),
  (19, 'Steeleye Stout',        1, 18.00, 20, 0),
  (20, 'Original Frankfurter Sauce', 2, 13.00, 32, 0)
ON CONFLICT DO NOTHING;
