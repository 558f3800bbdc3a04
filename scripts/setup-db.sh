#!/usr/bin/env bash
# Starts this machine's PostgreSQL 15 (as root) and creates the database named by $1 afresh
# with src/DAL/schema.sql and stubs/common.sql. The postgres role gets the password "postgres".
set -euo pipefail
db=${1:?database name}
root=$(cd "$(dirname "$0")/.." && pwd)
command -v pg_ctlcluster >/dev/null || { apt-get update -q && apt-get install -y -q postgresql; }
# A server stopped by a kill can leave its socket lock behind, naming a process id that is in use again.
pg_isready -q || { rm -f /var/run/postgresql/.s.PGSQL.5432.lock; pg_ctlcluster 15 main start; }
psql_as_postgres() { su postgres -c "psql -q -v ON_ERROR_STOP=1 $*"; }
psql_as_postgres "-c \"ALTER ROLE postgres PASSWORD 'postgres'\""
psql_as_postgres "-c 'DROP DATABASE IF EXISTS $db'"
psql_as_postgres "-c 'CREATE DATABASE $db'"
cat "$root/src/DAL/schema.sql" "$root/stubs/common.sql" | psql_as_postgres "-d $db"
