#!/bin/bash
# Installs (from Debian's packages) and starts what the program and its tests need on this machine:
# PostgreSQL with the role and database of src/appsettings.json, and ffmpeg.
set -e
cd "$(dirname "$0")"

missing=""
command -v pg_lsclusters >/dev/null || missing="$missing postgresql"
command -v ffmpeg >/dev/null || missing="$missing ffmpeg"
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi

cluster=$(pg_lsclusters -h | head -1 | awk '{print $1, $2}')
pg_ctlcluster $cluster start 2>/dev/null || true
until su postgres -c "pg_isready -q"; do sleep 1; done
su postgres -c "psql -tc \"SELECT 1 FROM pg_roles WHERE rolname = 'brimedor'\"" | grep -q 1 \
    || su postgres -c "psql -c \"CREATE ROLE brimedor LOGIN CREATEDB PASSWORD 'brimedor'\""
su postgres -c "psql -tc \"SELECT 1 FROM pg_database WHERE datname = 'brimedor'\"" | grep -q 1 \
    || su postgres -c "createdb -O brimedor brimedor"
