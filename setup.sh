#!/bin/bash
# Installs (from Debian's packages) and starts what the program and its tests need on this machine:
# PostgreSQL with the role and database of src/appsettings.json, ffmpeg, python3 with aiosmtpd, openssl; then
# starts the stand-ins of stubs/ on the ports that src/appsettings.json names (MPC auth 8701, Arthera SMP 8702,
# Stripe 8703, SMTP 8465 with implicit TLS: a self-signed localhost certificate, made trusted here, and the
# accepted mails stored in /tmp/brimedor-smtp/mails).
set -e
cd "$(dirname "$0")"

missing=""
command -v pg_lsclusters >/dev/null || missing="$missing postgresql"
command -v ffmpeg >/dev/null || missing="$missing ffmpeg"
[ -f /usr/lib/python3/dist-packages/aiosmtpd/__init__.py ] || missing="$missing python3-aiosmtpd"
command -v openssl >/dev/null || missing="$missing openssl"
command -v update-ca-certificates >/dev/null || missing="$missing ca-certificates"
if [ -n "$missing" ]; then
    apt-get update
    DEBIAN_FRONTEND=noninteractive apt-get install -y $missing
fi

cluster=$(pg_lsclusters -h | head -1 | awk '{print $1, $2}')
pg_ctlcluster $cluster start >/dev/null 2>&1 || true
until su postgres -c "pg_isready -q"; do sleep 1; done
su postgres -c "psql -tc \"SELECT 1 FROM pg_roles WHERE rolname = 'brimedor'\"" | grep -q 1 \
    || su postgres -c "psql -c \"CREATE ROLE brimedor LOGIN CREATEDB PASSWORD 'brimedor'\""
su postgres -c "psql -tc \"SELECT 1 FROM pg_database WHERE datname = 'brimedor'\"" | grep -q 1 \
    || su postgres -c "createdb -O brimedor brimedor"

start() { # port, command...
    local port=$1; shift
    (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && return
    setsid nohup "$@" > /tmp/brimedor-standin-$port.log 2>&1 < /dev/null &
    for i in $(seq 50); do
        (echo > /dev/tcp/127.0.0.1/$port) 2>/dev/null && return
        sleep 0.2
    done
    echo "the stand-in on port $port did not start: /tmp/brimedor-standin-$port.log" >&2
    exit 1
}
smtp=/tmp/brimedor-smtp
if [ ! -f $smtp/localhost.crt ] || [ ! -f /usr/local/share/ca-certificates/brimedor-smtp-localhost.crt ]; then
    mkdir -p $smtp
    openssl req -x509 -newkey rsa:2048 -nodes -days 3650 -subj /CN=localhost -addext subjectAltName=DNS:localhost \
        -keyout $smtp/localhost.key -out $smtp/localhost.crt 2>/dev/null
    cp $smtp/localhost.crt /usr/local/share/ca-certificates/brimedor-smtp-localhost.crt
    update-ca-certificates >/dev/null 2>&1
fi

start 8701 python3 stubs/mpc_auth.py 8701
start 8702 python3 stubs/arthera_smp.py 8702 brimedor brimedor
start 8703 python3 stubs/stripe.py 8703
start 8465 /usr/bin/python3 stubs/smtp.py 8465 brimedor brimedor $smtp/localhost.crt $smtp/localhost.key $smtp/mails
