-- The platform's tables that the replacement of TortaVia.NetTrmp.Common (stubs/Common.cs) reads
-- through the `Common` connection string.
CREATE TABLE IF NOT EXISTS company (
    company_id     varchar(100) PRIMARY KEY,
    company_name   varchar(200),
    customer_token varchar(100)
);

CREATE TABLE IF NOT EXISTS people (
    username   varchar(100) PRIMARY KEY,
    name       varchar(100),
    email      varchar(200),
    company_id varchar(100),
    telephone  varchar(50)
);
