-- Demo schema of the tests and examples, loaded by scripts/db.sh (safe to load again: it starts afresh).
DROP VIEW IF EXISTS vw_orders;
DROP TABLE IF EXISTS order_line;
DROP TABLE IF EXISTS orders;
DROP TABLE IF EXISTS customer;
DROP TABLE IF EXISTS Tokens;

-- parent
CREATE TABLE customer (
    CustomerId  INT NOT NULL AUTO_INCREMENT PRIMARY KEY,
    Name        VARCHAR(100) NOT NULL,
    Email       VARCHAR(100) NULL,
    LastUpdated DATETIME(6) NULL,
    WhenDeleted DATETIME NULL
) ENGINE=InnoDB;

-- child of customer
CREATE TABLE orders (
    OrderId     BIGINT NOT NULL PRIMARY KEY,
    CustomerId  INT NOT NULL,
    OrderDate   DATETIME NOT NULL,
    Total       DECIMAL(10,2) NOT NULL DEFAULT 0,
    Note        VARCHAR(200) NULL,
    LastUpdated DATETIME(6) NULL,
    CONSTRAINT fk_orders_customer FOREIGN KEY (CustomerId) REFERENCES customer (CustomerId)
) ENGINE=InnoDB;

-- grandchild: child of orders
CREATE TABLE order_line (
    OrderId     BIGINT NOT NULL,
    LineNumber  INT NOT NULL,
    Product     VARCHAR(100) NOT NULL,
    Quantity    INT NOT NULL,
    Price       DECIMAL(10,2) NOT NULL,
    PRIMARY KEY (OrderId, LineNumber),
    CONSTRAINT fk_order_line_orders FOREIGN KEY (OrderId) REFERENCES orders (OrderId)
) ENGINE=InnoDB;

-- token ids (TokenTableName, TokenIdField, TokenValueField)
CREATE TABLE Tokens (
    TokenId     VARCHAR(50) NOT NULL PRIMARY KEY,
    TokenValue  BIGINT NOT NULL
) ENGINE=InnoDB;

-- the view of orders (ViewPrefix + table name), with the customer's name
CREATE VIEW vw_orders AS
    SELECT o.*, c.Name AS CustomerName
    FROM orders o INNER JOIN customer c ON c.CustomerId = o.CustomerId;

INSERT INTO customer (Name, Email) VALUES ('Ada', 'ada@example.org'), ('Grace', NULL);
INSERT INTO orders (OrderId, CustomerId, OrderDate, Total, Note) VALUES
    (1, 1, '2026-01-05 10:00:00', 30.00, 'first'),
    (2, 2, '2026-02-07 12:30:00', 12.50, NULL);
INSERT INTO order_line VALUES (1, 1, 'Pen', 2, 5.00), (1, 2, 'Book', 1, 20.00), (2, 1, 'Ink', 5, 2.50);
INSERT INTO Tokens VALUES ('orders', 3);
