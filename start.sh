#!/usr/bin/env bash
# Builds the stand-in into src/Bin, prepares PostgreSQL and serves the site on http://127.0.0.1:8080 until stopped.
set -euo pipefail
cd "$(dirname "$0")"
dotnet build stubs/EnterpriseLibraryData -c Release -nologo -v q
service postgresql start
admin() { (cd / && runuser -u postgres -- psql -v ON_ERROR_STOP=1 -tAc "$1"); }
[ "$(admin "SELECT 1 FROM pg_roles WHERE rolname = 'trading'")" = 1 ] || admin "CREATE ROLE trading LOGIN PASSWORD 'trading'"
[ "$(admin "SELECT 1 FROM pg_database WHERE datname = 'trading'")" = 1 ] || admin "CREATE DATABASE trading OWNER trading"
PGPASSWORD=trading psql -h localhost -U trading -d trading -v ON_ERROR_STOP=1 -q -f stubs/trading.sql
fastcgi-mono-server4 /applications=/:"$PWD/src" /socket=tcp:127.0.0.1:9000 &
exec nginx -p "$PWD" -c nginx.conf
