#!/bin/bash
# Starts PostgreSQL 15 and creates the melradex role, database and schema when they are missing.
set -e
cd "$(dirname "$0")/.."
pg_ctlcluster 15 main status >/dev/null || pg_ctlcluster 15 main start
as_postgres() { su postgres -c "psql -qtAc \"$1\""; }
[ "$(as_postgres "SELECT 1 FROM pg_roles WHERE rolname = 'melradex'")" = 1 ] || as_postgres "CREATE ROLE melradex LOGIN PASSWORD 'melradex'"
[ "$(as_postgres "SELECT 1 FROM pg_database WHERE datname = 'melradex'")" = 1 ] || as_postgres "CREATE DATABASE melradex OWNER melradex"
PGOPTIONS="-c client_min_messages=warning" PGPASSWORD=melradex psql -q -h localhost -U melradex -d melradex -v ON_ERROR_STOP=1 -f MelraDex.Core/Schema.sql
