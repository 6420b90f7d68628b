#!/usr/bin/env bash
# Starts what the program needs here, each only when it isn't answering: PostgreSQL and the store stand-in.
set -e
cd "$(dirname "$0")"
if ! pg_isready -q -h localhost 2>/dev/null; then
    dpkg -s postgresql >/dev/null 2>&1 || { apt-get update && DEBIAN_FRONTEND=noninteractive apt-get install -y postgresql; }
    rm -f /var/run/postgresql/.s.PGSQL.5432*
    service postgresql start
    until pg_isready -q -h localhost; do sleep 1; done
fi
su postgres -c "psql -qc \"ALTER USER postgres PASSWORD 'postgres'\""
if ! curl -s -o /dev/null localhost:8081/; then
    nohup python3 woo_store.py >/dev/null 2>&1 &
    until curl -s -o /dev/null localhost:8081/; do sleep 0.2; done
fi
