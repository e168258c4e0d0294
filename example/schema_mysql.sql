-- The example's MariaDB table (example/db.sh loads example/*mysql*.sql): the categories, shown
-- by the categories panel. Idempotent.
CREATE TABLE IF NOT EXISTS categories (
  category_id   integer PRIMARY KEY,
  category_name varchar(50) NOT NULL,
  description   varchar(200)
);

INSERT IGNORE INTO categories (category_id, category_name, description) VALUES
  (1, 'Beverages',   'Soft drinks, coffees, teas, beers'),
  (2, 'Condiments',  'Sauces, relishes, spreads and seasonings'),
  (3, 'Confections', 'Desserts, candies and sweet breads'),
  (4, 'Dairy',       'Cheeses'),
  (5, 'Grains',      'Breads, crackers, pasta and cereal');
