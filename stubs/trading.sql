-- Stand-in for the trading database (SQL Server elsewhere): the status rows and stp_DTCStatus, in PostgreSQL.
CREATE TABLE IF NOT EXISTS dtc_status (
    "Action Code" text,
    "Dealer Group" text,
    "Dealer    Id" text,
    "Client Category" text,
    "Client Group" text,
    "Client Id" text,
    "ActivePassive" text
);

CREATE OR REPLACE FUNCTION stp_DTCStatus(dealer_id text DEFAULT NULL, dealer_group text DEFAULT NULL)
RETURNS SETOF dtc_status LANGUAGE sql STABLE AS $$
    SELECT * FROM dtc_status
    WHERE (coalesce(dealer_id, '') = '' OR "Dealer    Id" = dealer_id)
      AND (coalesce(dealer_group, '') = '' OR "Dealer Group" = dealer_group)
$$;
